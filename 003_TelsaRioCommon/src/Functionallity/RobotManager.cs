/*
 * Keeps one shared connection to a single cleaning robot and sends every command either over a
 * direct local link or through a cloud websocket, whichever is available. Two background loops run
 * together: the cloud loop opens a websocket session and merges pushed partial updates into a
 * cached cloud snapshot, while the local loop searches the network for the robot and keeps a
 * request/event session open with it. Most outgoing calls check Data.WifiConnected first and fall
 * back to the cloud client otherwise. Schedule edits are held as pending in a flag until one of
 * the two paths confirms the upload. The local loop only starts searching after the cloud loop has
 * finished a pass or a cloud connection has fetched its first snapshot.
 */
using TelsaRio.Common.CleanedAreas;
using TelsaRio.Common.CleaningSessions;
using TelsaRio.Common.InteractiveMaps;
using TelsaRio.Common.RobotCommunications;
using TelsaRio.Common.Services;
using BratazoCloud.Common.Models.Robot;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using TelsaRio.Common.Common;
using TelsaRio.Common.Common.Model;
using System.Globalization;
using System.Security.Cryptography;
using Newtonsoft.Json.Serialization;
using System.ComponentModel;
using Microsoft.AppCenter.Crashes;
using Bratazo.Common;
using Bratazo.Common.CleaningSessions;
using Bratazo.WebSocketClient.Client;
using static TelsaRio.Common.Common.Model.Cloud;
using Bratazo.Common.InteractiveMaps;
using Newtonsoft.Json;

namespace TelsaRio.Common.Functionallity
{
	/// <summary>
	/// Singleton coordinator between the local robot link, the cloud session and the shared
	/// RobotData; it raises PropertyChanged only for IsCloudClientConnected.
	/// </summary>
	public sealed class RobotManager : INotifyPropertyChanged
	{
		/// <summary>
		/// Period handed to the cloud SafeLoop, in milliseconds.
		/// </summary>
		private const int CloudUpdateInterval = 15000;
		/// <summary>
		/// Period handed to the local-discovery SafeLoop, and also the delay before a pending
		/// schedule is pushed through the cloud.
		/// </summary>
		private const int WifiUpdateInterval = 1000;
		private const int HandleOnCleaningScheduleLocalUpdateDelay = 3000;

		private static RobotManager instance;
		private RobotClient client;
		/// <summary>
		/// Gates WifiUpdate: local discovery waits until this is true, so a cloud snapshot can
		/// arrive first and the robot is not asked for a schedule the cloud already supplied.
		/// </summary>
		private bool hasCompletedOneCloudUpdate = false;
		/// <summary>
		/// Shared state written by both the local and cloud paths; callers reach it only through
		/// Scope.
		/// </summary>
		private readonly RobotData Data;

		public readonly RobotScope Scope;

		/// <summary>
		/// Loop driving CloudUpdate; each pass holds one websocket session until it ends or a stop
		/// is requested.
		/// </summary>
		private readonly SafeLoop cloudRun;
		/// <summary>
		/// Loop driving WifiUpdate; each pass searches for the robot and then holds one local
		/// session.
		/// </summary>
		private readonly SafeLoop wifiRun;
		/// <summary>
		/// Bounds ChangeNameThrows checks after trimming; a trimmed length of 1 to 15 characters is
		/// accepted.
		/// </summary>
		public int RobotNameMinLength => 1;
		public int RobotNameMaxLength => 15;
		/// <summary>
		/// The private constructor stores itself in instance, so the first access creates the
		/// manager and later accesses return that same object.
		/// </summary>
		public static RobotManager Instance
		{
			get
			{
				if (instance == null) return new RobotManager();
				else return instance;
			}
		}
		/// <summary>
		/// Returns an empty string, not null, when there is no manager or no local client yet;
		/// IPAddress below returns null in that case.
		/// </summary>
		public static string ipadress
		{
			get
			{
				if (instance != null && instance.client != null)
				{
					return instance.client.ipadress.ToString();
				}
				return "";
			}
		}
		public string IPAddress => client?.ipadress?.ToString();
		/// <summary>
		/// Reports the protocol version negotiated by the current local client, or "n/a" when no
		/// local session is open.
		/// </summary>
		public string IndoorApiVersion => client == null ? "n/a" : client.currentProtcolVersion.ToString();
		/// <summary>
		/// Set only when a maps subscription request got a response, and cleared by
		/// StopSubscription.
		/// </summary>
		public bool IsSubscribing { get; private set; } = false;

		public event EventHandler OnUnAuthorized;
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Assigned a new client by every CloudUpdate pass; every cloud send in this class goes
		/// through whichever client was created last.
		/// </summary>
		private RobotCloudClient cloudClient { get; set; } = null;
		bool isCloudClientConnected;
		public bool IsCloudClientConnected
		{
			get { return isCloudClientConnected; }
			// Raises PropertyChanged only when the value actually changes; the constructor writes
			// the backing field directly, so no event fires at startup.
			set
			{
				ConsoleEx.WriteLine($"{ value}");
				if (value != isCloudClientConnected)
				{
					isCloudClientConnected = value;
					PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsCloudClientConnected)));
				}
			}
		}

		//utility functions

		[Obsolete("Use Capability.InteractiveMaps.IsActive() instead")]
		public bool CapabilityInteractiveMaps => Scope?.Data.Capabilities?.InteractiveMap != null;
		/// <summary>
		/// Developer builds always report avoid zones as available; otherwise interactive maps must
		/// be present and the capabilities must carry no DisabledAvoidZones entry.
		/// </summary>
		[Obsolete("Use Capability.AvoidZones.IsActive() instead")]
		public bool CapabilityAvoidZones => App.IsDeveloper == false ? (CapabilityInteractiveMaps ? Scope?.Data.Capabilities?.DisabledAvoidZones == null : false) : true;
		[Obsolete("Use Capability.PowerMode.IsActive() instead")]
		public bool CapabilityPowerMode => Scope?.Data.Capabilities?.PowerLevels != null;

		/// <summary>
		/// Assigning instance first lets Instance and the cloud session callbacks refer to this
		/// object from then on; the backing connection flag starts true so the first session's
		/// write raises no change.
		/// </summary>
		private RobotManager()
		{
			instance = this;

			Data = new RobotData();
			Scope = new RobotScope(Data);

			IsSubscribing = false;
			isCloudClientConnected = true;

			cloudRun = new SafeLoop(CloudUpdate, CloudUpdateInterval);
			wifiRun = new SafeLoop(WifiUpdate, WifiUpdateInterval);
		}

		/// <summary>
		/// Does nothing until Scope reports a connected robot; resetting the flag makes the local
		/// loop wait for a fresh cloud pass before it searches.
		/// </summary>
		public void Init()
		{
			if (Scope.IsConnected)
			{
				hasCompletedOneCloudUpdate = false;
				cloudRun.Run();
				wifiRun.Run();
			}
		}

		/// <summary>
		/// Both stop requests are started before either is awaited, so the two loops shut down in
		/// parallel rather than one after the other.
		/// </summary>
		public async void Stop()
		{
			var wifiStopTask = wifiRun.Stop();
			var cloudStopTask = cloudRun.Stop();
			await wifiStopTask;
			await cloudStopTask;
		}

		/// <summary>
		/// A cloud snapshot is ignored unless a robot is connected. The plain schedule is applied
		/// only when there is no local link, because a local session delivers its own schedule
		/// through SCHEDULE_EVENT, while ScheduleV2 is always applied.
		/// </summary>
		private void ReceivedRobotUpdateFromCloud(AppUpdateResponse robot)
		{
			if (!Scope.IsConnected) return;
			Data.LatestDataFromCloud = robot;
			if (!Data.WifiConnected && robot?.Schedule != null)
			{
				CleaningSchedule.Instance.RobotSchedule = robot.Schedule;
			}
			if (robot?.ScheduleV2 != null)
			{
				CleaningSchedule.Instance.RobotSchedule2 = robot.ScheduleV2;
			}
		}

		/// <summary>
		/// The local path throws CouldNotSendCommand when no CLEANING_COMMAND_RESPONSE arrives and
		/// RobotCouldNotCompleteRequest when the robot answers with a status other than OK. Without
		/// a local link, only commands accepted by CleaningCommandHelper.IsCloudCompatible are sent
		/// through the cloud, and any other command throws NotCloudCompatible.
		/// </summary>
		public async Task SendCommandThrows(CleaningCommand cleaningCommand)
		{
			ConsoleEx.WriteLine("SEND CLEANING COMMAND: " + cleaningCommand.ToString());
			if (Data.WifiConnected && client != null)
			{
				var response = await client.SendWithCallback(RobotCommunications.OB.CleaningCommandRequest(cleaningCommand), new OBMinor[] { OBMinor.CLEANING_COMMAND_RESPONSE });
				if (response == null)
					throw new LocalizedException("CouldNotSendCommand");
				if (response.header.user1 != RobotCommunications.OB.Sts.OK)
					throw new LocalizedException("RobotCouldNotCompleteRequest");
			}
			else
			{
				if (CleaningCommandHelper.IsCloudCompatible(cleaningCommand))
					await cloudClient.AppUpdateAsync(new AppUpdateRequest
					{
						CleaningCommand = (int?)cleaningCommand
					});
				else
					throw new LocalizedException("NotCloudCompatible");
			}
		}

		/// <summary>
		/// Always goes through the cloud, even when a local link is up; the result is only logged
		/// as "null" or "ok", and nothing is thrown for a null response.
		/// </summary>
		public async Task SendCustomCleanThrows(string persistentMapId, List<string> zoneIds, List<int> powerModes = default(List<int>))
		{
			ConsoleEx.Log(await cloudClient.AppUpdateAsync(new AppUpdateRequest
			{
				CustomPlay = new CustomPlay()
				{
					PersistentMapId = persistentMapId,
					ZoneIds = zoneIds,
					PowerModes = powerModes
				}
			}) == null ? "null" : "ok");
		}

		/// <summary>
		/// A null argument keeps the current value, so SetRobotSettings(true, null, null) changes
		/// only EcoMode. Returns silently while no settings have been received yet.
		/// </summary>
		public async Task SetRobotSettings(bool? ecoMode, bool? mute, string language)
		{
			if (Data.Settings == null) return;
			var newSettings = new RobotSettings()
			{
				EcoMode = ecoMode ?? Data.Settings.EcoMode,
				Mute = mute ?? Data.Settings.Mute,
				Language = language ?? Data.Settings.Language,
			};
			if (Data.WifiConnected && client != null)
			{
				var response = await client.SendWithCallback(RobotCommunications.OB.SetRobotSettingsRequest(newSettings), new OBMinor[] { OBMinor.SET_ROBOT_SETTINGS_RESPONSE });
				if (response == null)
					throw new LocalizedException("CouldNotSendCommand");
				if (response.header.user1 != RobotCommunications.OB.Sts.OK)
					throw new LocalizedException("RobotCouldNotCompleteRequest");
			}
			else
			{
				// Data.Settings is written first because UploadRobotSettings reads the values from
				// there rather than from this method's arguments.
				Data.Settings = newSettings;
				await HelperFunctions.InvokeWithDelay(UploadRobotSettings, nameof(UploadRobotSettings), 100);
			}
		}

		/// <summary>
		/// Same split as SetRobotSettings: the local path throws on a missing or non-OK response,
		/// and the cloud path stores the level in Data and then uploads it after a 100 ms delay.
		/// </summary>
		public async Task SetPowerLevel(PowerLevel level)
		{
			if (Data.WifiConnected && client != null)
			{
				var response = await client.SendWithCallback(RobotCommunications.OB.SetPowerLevelRequest(level), new OBMinor[] { OBMinor.SET_POWER_MODE_RESPONSE });
				if (response == null)
					throw new LocalizedException("CouldNotSendCommand");
				if (response.header.user1 != RobotCommunications.OB.Sts.OK)
					throw new LocalizedException("RobotCouldNotCompleteRequest");
			}
			else
			{
				Data.PowerLevel = level;
				await HelperFunctions.InvokeWithDelay(UploadPowerLevel, nameof(UploadPowerLevel), 100);
			}
		}

		/// <summary>
		/// Being async void, it has no caller to report to, so every upload failure is caught and
		/// logged here rather than escaping the method.
		/// </summary>
		private async void UploadRobotSettings()
		{
			if (Data.Settings == null) return;
			try
			{
				await cloudClient.AppUpdateAsync(new AppUpdateRequest()
				{
					EcoMode = Data.Settings.EcoMode,
					Mute = Data.Settings.Mute,
					Language = Data.Settings.Language,
				});
			}
			catch (Exception e)
			{
				ConsoleEx.WriteLine(e, "");
			}
		}

		private async void UploadPowerLevel()
		{
			try
			{
				await cloudClient.AppUpdateAsync(new AppUpdateRequest()
				{
					PowerMode = (int?)Data.PowerLevel,
				});
			}
			catch (Exception e)
			{
				ConsoleEx.WriteLine(e, "");
			}
		}


		/// <summary>
		/// The callback always runs exactly once. It gets the returned sessions and timestamp on
		/// success, and an empty list with a null timestamp on a null response, a mismatched
		/// robotID or an exception. The callback is stored before the request, so pushed session
		/// updates reach it from then on.
		/// </summary>
		public async void StartSubscription(string robotID, CleaningSessionsHandler.CloudUpdateCallback cleaningSessionsCallback)
		{
			try
			{
				if (robotID != Scope.RobotId) throw new Exception("Wrong robotID");
				this.cleaningSessionsCallback = cleaningSessionsCallback;
				var response = await cloudClient.Maps_StartSubscription(new MapStartSubscriptionRequestModel()
				{
					Count = int.MaxValue
				});
				if (response != null)
				{
					IsSubscribing = true;
					cleaningSessionsCallback(response.Sessions, response.Timestamp);
				}
				else
				{
					cleaningSessionsCallback(new List<CleaningSession>(), null);
				}
			}
			catch (Exception e)
			{
				ConsoleEx.WriteLine(e);
				cleaningSessionsCallback(new List<CleaningSession>(), null);
			}
		}
		/// <summary>
		/// Target for pushed session updates; OnSubscriptionUpdate drops updates while it is null.
		/// </summary>
		CleaningSessionsHandler.CloudUpdateCallback cleaningSessionsCallback = null;
		public async void StopSubscription()
		{
			// The callback is cleared before the cloud call, so updates stop being delivered at
			// once even if the stop request fails.
			cleaningSessionsCallback = null;
			IsSubscribing = false;
			try
			{
				await cloudClient.Maps_StopSubscription();
			}
			catch (Exception e)
			{
				ConsoleEx.WriteLine(e);
			}
		}

		public void OnSubscriptionUpdate(MapsSessionUpdateModel update)
		{
			cleaningSessionsCallback?.Invoke(update.Sessions, update.Timestamp);
		}

		internal void InvokeUnauthorized()
		{
			OnUnAuthorized?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// Cloud path sends a list holding only the given ID; the local path casts it to uint, so a
		/// negative ID wraps around.
		/// </summary>
		public async Task SendAcknowledgeMessageThrows(int messageID)
		{
			if (Data.WifiConnected && client != null)
			{
				var response = await client.SendWithCallback(RobotCommunications.OB.AcknowledgeMessageRequest((uint)messageID), new OBMinor[] { OBMinor.ACKNOWLEDGE_MESSAGE_RESPONSE });
				if (response == null)
					throw new LocalizedException("CouldNotSendCommand");
				if (response.header.user1 != RobotCommunications.OB.Sts.OK)
					throw new LocalizedException("RobotCouldNotCompleteRequest");
			}
			else
			{
				// Reads the acknowledged list from the cached cloud snapshot, or an empty list
				// when there is none.
				var messages = Data.LatestDataFromCloud?.AcknowledgeMessages == null ? new List<int>() : Data.LatestDataFromCloud.AcknowledgeMessages;
				await cloudClient.AppUpdateAsync(new AppUpdateRequest
				{
					AcknowledgeMessages = new List<int>() { messageID }
				});
			}
		}

		/// <summary>
		/// Example: "  Kitchen  " becomes "Kitchen" (7 characters) and is accepted; a
		/// whitespace-only name trims to length 0 and throws ChangeName_NotValid. The local path
		/// waits for no response, while the cloud path requires Scope.IsAvailable.
		/// </summary>
		public async Task ChangeNameThrows(string newName)
		{
			newName = newName.Trim();
			if (newName.Length < RobotNameMinLength || newName.Length > RobotNameMaxLength)
			{
				throw new LocalizedException("ChangeName_NotValid");
			}
			if (Data.WifiConnected)
			{
				await client.SendThrows(RobotCommunications.OB.SetRobotNameRequest(newName, 1));
			}
			else if (Scope.IsAvailable)
			{
				await cloudClient.AppUpdateAsync(new AppUpdateRequest()
				{
					RobotName = newName
				});
			}
			else
			{
				throw new LocalizedException("ChangeName_NotAvailable");
			}
		}

		/// <summary>
		/// One pass runs a full websocket session and returns when it drops or stop completes.
		/// Handlers are attached before Run so the OnConnected snapshot fetch is not missed.
		/// </summary>
		private async Task CloudUpdate(TaskCompletionSource<object> stop)
		{
			if (Scope.IsConnected)
			{
				string url = "wss://" + CloudConnection.BaseUrlHost + "/api/v1/websocket/AppUser";
				try
				{
					var email = Account.Email;
					var password = Account.Password;
					var robotId = Scope.RobotId;
					using (cloudClient = new RobotCloudClient(url, email, password, robotId))
					{
						IsCloudClientConnected = true;
						cloudClient.OnConnected += CloudClient_OnConnected;
						cloudClient.OnAppUpdateEvent += CloudClient_OnAppUpdateEvent;
						cloudClient.OnCleaningSessionUpdate += CloudClient_OnCleaningSessionUpdate;
						cloudClient.IsMonitored = true;
						// The outer await gets whichever task finished first, and the inner await
						// rethrows its fault, so a failing Run lands in the catch below; leaving
						// the using block disposes the client.
						await await Task.WhenAny(cloudClient.Run(), stop.Task);
					}
				}
				catch (Exception e)
				{
					ConsoleEx.WriteLine(e, "cloudClient restart");
					// A refused websocket names the HTTP status; 401 means the cloud no longer
					// takes this account's credentials.
					if (e is System.Net.WebSockets.WebSocketException && e.Message.Contains("'401'"))
					{
						InvokeUnauthorized();
					}
				}
				finally
				{
					IsCloudClientConnected = false;
				}
				// The cloud snapshot is cleared once the session ends, so a later local link
				// asks the robot for its schedule instead of relying on stale cloud data.
				Data.LatestDataFromCloud = null;
			}
			// Set even when no robot is connected or the session failed, so the local loop is not
			// held back forever by a cloud that cannot be reached.
			hasCompletedOneCloudUpdate = true;
		}

		/// <summary>
		/// Discovery errors, including cancellation through stop.Task, are logged and swallowed so
		/// the loop can try again on its next pass.
		/// </summary>
		private async Task WifiUpdate(TaskCompletionSource<object> stop)
		{
			if (Scope.IsConnected && hasCompletedOneCloudUpdate)
			{
				var cloudNumber = Scope.RobotId;
				ConsoleEx.WriteLine("Try To Find Robot ID " + cloudNumber);
				try
				{
					var found = await RobotCommunications.FindRobot2Helper.FindNormal(cloudNumber, stop.Task);
					ConsoleEx.WriteLine("Found robot and will run tcp communication");
					await StartTcpCommunication(found, stop);
				}
				catch (Exception e)
				{
					ConsoleEx.WriteLine("RM ignore: " + e.Message);
				}
			}
		}

		/// <summary>
		/// Opens a local session and keeps it until the robot ends it or stop completes. The
		/// handler is attached before any request, because replies arrive as events handled by
		/// HandleOnReceivedOB, and each request is only awaited as sent.
		/// </summary>
		private async Task StartTcpCommunication(FoundRobot found, TaskCompletionSource<object> stop)
		{
			RobotClient.Response responseCode;
			using (client = await RobotClient.Create(found.RobotIDRef, found.IPAdress, false))
			{
				client.OnReceivedOB += HandleOnReceivedOB;
				responseCode = client.ResponseCode;
				if (responseCode == RobotClient.Response.Ok)
				{
					try
					{
						// The three requests are started together and awaited after the battery
						// request, which is sent on its own.
						var robotNameTask = client.SendThrows(RobotCommunications.OB.RobotNameRequest());
						var firmwareTask = client.SendThrows(RobotCommunications.OB.GetFirmwareVersion());
						var robotStatusTask = client.SendThrows(RobotCommunications.OB.GetRobotStatusRequest());
						await client.SendThrows(RobotCommunications.OB.BatteryStatusRequest());
						await robotNameTask;
						await firmwareTask;
						await robotStatusTask;
						// Settings and the message list are only requested from robots speaking at
						// least this protocol version; capabilities and power level need the newer
						// version below.
						if (client.currentProtcolVersion >= RobotCommunications.OB.ProtocolVersion_2016100701)
						{
							var settingsTask = client.SendThrows(RobotCommunications.OB.GetRobotSettingsRequest());
							await client.SendThrows(RobotCommunications.OB.GetMessageListRequest());
							await settingsTask;
						}
						if (client.currentProtcolVersion >= RobotCommunications.OB.ProtocolVersion_2019041001)
						{
							var capTask = client.SendThrows(RobotCommunications.OB.GetCapabilitiesRequest());
							await client.SendThrows(RobotCommunications.OB.GetPowerLevelRequest());
							await capTask;
						}
						// The schedule is only asked for when the cloud gave no snapshot;
						// otherwise the cloud schedule is already applied.
						if (Data.LatestDataFromCloud == null)
						{
							await client.SendThrows(RobotCommunications.OB.GetScheduleRequest());
						}
						// Set only after the startup requests went through, so commands switch to
						// the local path only once the session is usable.
						Data.WifiConnected = true;
						await Task.WhenAny(client.Completed(), stop.Task);
						await client.Terminate();
					}
					catch (ObjectDisposedException)
					{
						//this happens when it suceeds in reconnecting to robot over tcp even though there is no internet
						//because of that the backgroundloop waits with killing the client until it is sure that it made it over tcp
						//the error is only caused when the backgroundloop kills the client in the meantime
						//shouldn't be a problem
						ConsoleEx.WriteLine("Interupt tcp startup because client was disposed");
					}
					catch (Exception e)
					{
						ConsoleEx.WriteLine(e);
						ConsoleEx.LogInCloud(e, "start-tcp-comm");
					}
				}
				else
				{
					ConsoleEx.Log("responseCode " + responseCode.ToString());
				}
			}
			//there can be multiple exceptions above from handleOnresponse
			//client will still be the correct client
			Data.WifiConnected = false;
			client = null;
			ConsoleEx.WriteLine("Stopped tcp communications...");

			// On a rejected local password an empty update is sent to the cloud; a failure there
			// is rethrown, and WifiUpdate logs it.
			if (responseCode == RobotClient.Response.WrongLocalRobotPassword)
			{
				try
				{
					await cloudClient.AppUpdateAsync(new AppUpdateRequest());
				}
				catch (Exception e)
				{
					ConsoleEx.WriteLine(e);
					throw;
				}
			}

		}

		/// <summary>
		/// Order matters: the local password and connected robot are stored in shared data before
		/// Init starts the loops, and the snapshot is applied afterwards. Failures, such as a null
		/// robot, are logged to the cloud instead of thrown.
		/// </summary>
		public void ConnectToRobot(string robotID, AppUpdateResponse robot)
		{
			try
			{
				Scope.IsProtocolIncompatible = false;
				SharedDataManager.Instance.SetLocalRobotPassword(robotID, robot.LocalRobotPassword, robot.LocalRobotPasswordTimestamp);
				SharedDataManager.Instance.Data.ConnectToRobot(robotID);
				Init();
				ReceivedRobotUpdateFromCloud(robot);
				Data.Capabilities = SharedDataManager.Instance.Data.GetRobotCapabilities(SharedDataManager.Instance.Data.RobotID);
				ConsoleEx.WriteLine($"Connected to {robotID}");
			}
			catch (Exception e)
			{
				ConsoleEx.LogInCloud(e, "ConnectToRobot");
			}
		}

		/// <summary>
		/// Each call to the Stop helper makes fresh stop requests. Whenever both loops have not
		/// finished within 10000 ms, shared data is disconnected again and the wait repeats.
		/// </summary>
		public async Task Disconnect()
		{
			SharedDataManager.Instance.Data.Disconnect();
			CleaningSessionsHandler.Instance.ClearCache();
			while (!await Stop(cloudRun.Stop(), wifiRun.Stop(), 10000))
			{
				SharedDataManager.Instance.Data.Disconnect();
			}
		}

		public void DisconnectCloud()
		{
			// Does nothing when no cloud client has been created yet.
			cloudClient?.Dispose();
		}

		/// <summary>
		/// Returns true only when both tasks finish before the timeout; a faulted task still counts
		/// as finished, because WhenAny compares tasks and does not rethrow.
		/// </summary>
		private async Task<bool> Stop(Task first, Task second, int timeout)
		{
			var delayTask = Task.Delay(timeout);
			var allDone = Task.WhenAll(first, second);
			return (await Task.WhenAny(allDone, delayTask)) == allDone;
		}

		/// <summary>
		/// 32 random bytes encode to 44 Base64 characters: 10 full 3-byte groups give 40
		/// characters, and the last 2 bytes give 4 more, ending in one '=' pad.
		/// </summary>
		public static string GenerateNewRobotCloudPassword()
		{
			var rngCryptoServiceProvider = new RNGCryptoServiceProvider();
			var values = new byte[32];
			rngCryptoServiceProvider.GetBytes(values);
			return Convert.ToBase64String(values);
		}

		/// <summary>
		/// Dispatches each robot message by its minor code into Data or Scope; codes with no branch
		/// are ignored. Any exception while handling disposes the local client, so one malformed
		/// message ends the session instead of leaving it half updated.
		/// </summary>
		private async void HandleOnReceivedOB(object sender, BratazoBinary e)
		{
			try
			{
				if (e.header.minor == OBMinor.ROBOT_STATUS_EVENT)
				{
					Data.RobotStatus = RobotCommunications.OB.RobotStatus(e);
					// A firmware upgrade status drops the local client while the link is up.
					if (Data.RobotStatus == RobotStatus.FWUpgrade && Data.WifiConnected)
					{
						ConsoleEx.WriteLine("Got status FWUpgrade so will Dispose of RobotClient");
						client?.Dispose();
					}
				}
				else if (e.header.minor == OBMinor.BATTERY_STATUS_EVENT)
				{
					Data.BatteryStatus = RobotCommunications.OB.GetBatteryStatus(e);
				}
				else if (e.header.minor == OBMinor.ROBOT_NAME_EVENT)
				{
					Scope.RobotName = RobotCommunications.OB.RobotName(e);
				}
				else if (e.header.minor == OBMinor.FIRMWARE_VERSION_RESPONSE)
				{
					Data.FirmwareVersion = RobotCommunications.OB.FirmwareVersion(e);
					string hostid = RobotCommunications.OB.CloudHostServer(e);
					if (string.IsNullOrEmpty(hostid))
					{
						//no hostid on robot
						if (SharedDataManager.Instance.Data.IsDeveloper)
						{
							PlatformSpecific.Instance.Popup("Developer Warning", $"The firmware is too old to verify that the correct cloud is target");
						}
					}
					else
					{
						// A hex host id such as "0x001F" loses its prefix and leading zeros,
						// becoming "1F", which parses to 31.
						if (hostid.StartsWith("0x", StringComparison.InvariantCulture)) hostid = hostid.Substring(2).TrimStart(new char[] { '0' });
						if (!uint.TryParse(hostid, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out uint robotHostId))
						{
							ConsoleEx.Log("Parse failed not sure what to do here robotCloudNumer " + hostid);
						}
						else
						{
							// Developers get a popup for an unfinished onboarding, an unknown host
							// id or a mismatched host; other users get only the unknown and
							// mismatch cases, logged to the cloud.
							if (SharedDataManager.Instance.Data.IsDeveloper)
							{
								if (robotHostId == 0)
								{
									PlatformSpecific.Instance.Popup("Developer Warning", $"Onboarding not completed.\nPlease re-onboard the robot");
								}
								else if (!CloudConnection.Hosts.Any(h => h.Code == robotHostId))
								{
									PlatformSpecific.Instance.Popup("Developer Warning", $"Onboarding corrupt.\nUnknown host id {hostid} on robot");
								}
								else if (robotHostId != CloudConnection.CurrentHost.Code)
								{
									PlatformSpecific.Instance.Popup("Developer Warning", $"Mismatch cloud host server.\nApp: { CloudConnection.CurrentHost.Description}\nRobot: {CloudConnection.Hosts.Single(h => h.Code == robotHostId).Description}");
								}
							}
							else
							{
								if (!CloudConnection.Hosts.Any((h) => { return h.Code == robotHostId; }))
								{
									ConsoleEx.LogInCloud(new Exception("Onboarding corrupt. Unknown host on robot"), new List<string> { $"Robot host: {hostid}" });
								}
								else if (robotHostId != CloudConnection.CurrentHost.Code)
								{
									ConsoleEx.LogInCloud(new Exception("Mismatch cloud host server"), new List<string> { $"App: {CloudConnection.CurrentHost.Description}", $"Robot: {CloudConnection.Hosts.Single(h => h.Code == robotHostId).Description}" });
								}
							}
						}

					}
				}
				else if (e.header.minor == OBMinor.SCHEDULE_EVENT)
				{
					// While local edits are pending, the robot's schedule is not applied; the
					// local schedule is sent back to it instead.
					if (!Data.HasScheduleLocalChanges)
					{
						CleaningSchedule.Instance.RobotSchedule = RobotCommunications.OB.RobotScheduleObject(e);
					}
					else
					{
						await SendScheduleThroughWifi();
					}
				}
				else if (e.header.minor == OBMinor.MESSAGE_LIST_EVENT)
				{
					Data.MessageList = RobotCommunications.OB.MessageList(e);
				}
				else if (e.header.minor == OBMinor.ROBOT_SETTINGS_EVENT)
				{
					Data.Settings = RobotCommunications.OB.RobotSettings(e);
				}
				else if (e.header.minor == OBMinor.POWER_MODE_EVENT)
				{
					Data.PowerLevel = RobotCommunications.OB.PowerLevel(e);
				}
				else if (e.header.minor == OBMinor.GET_CAPABILITIES_RESPONSE)
				{
					Data.Capabilities = RobotCommunications.OB.Capabilities(e);
				}
			}
			catch (Exception ex)
			{
				ConsoleEx.WriteLine(ex);
				ConsoleEx.LogInCloud(ex, new List<string> { "handle-on-recieve", "non-critical", "should-not-happen" });
				client?.Dispose();
			}
		}

		/// <summary>
		/// Marks the schedule as pending, then tries the local link. When there is no link or the
		/// send fails, the cloud upload runs after the 1000 ms WifiUpdateInterval delay.
		/// </summary>
		internal async Task OnScheduleLocalChangesAsync()
		{
			Data.HasScheduleLocalChanges = true;
			if (Data.WifiConnected && await SendScheduleThroughWifi())

				return;

			await HelperFunctions.InvokeWithDelay(async () => await SendScheduleThroughCloud(), nameof(SendScheduleThroughCloud), WifiUpdateInterval);
		}

		private async Task SendScheduleThroughCloud()
		{
			// Does nothing if a local send already cleared the flag; the flag is cleared only
			// after the upload returns, and a failure is rethrown with the flag still set.
			if (Data.HasScheduleLocalChanges)
			{
				try
				{
					await cloudClient.AppUpdateAsync(new AppUpdateRequest()
					{
						Schedule = CleaningSchedule.Instance.RobotSchedule
					});
					Data.HasScheduleLocalChanges = false;
				}
				catch (Exception e)
				{
					ConsoleEx.WriteLine(e);
					throw;
				}
			}
		}
		/// <summary>
		/// ScheduleV2 goes only through the cloud; its pending flag lives on CleaningSchedule, not
		/// in Data.
		/// </summary>
		internal async Task OnScheduleV2LocalChangesAsync()
		{
			ConsoleEx.Log("");
			CleaningSchedule.Instance.HasScheduleV2LocalChanges = true;
			await HelperFunctions.InvokeWithDelay(async () => await SendScheduleV2ThroughCloud(), nameof(SendScheduleV2ThroughCloud), WifiUpdateInterval);
		}

		private async Task SendScheduleV2ThroughCloud()
		{
			ConsoleEx.Log("");
			if (CleaningSchedule.Instance.HasScheduleV2LocalChanges)
			{
				try
				{
					await cloudClient.AppUpdateAsync(new AppUpdateRequest()
					{
						ScheduleV2 = CleaningSchedule.Instance.RobotSchedule2
					});
					CleaningSchedule.Instance.HasScheduleV2LocalChanges = false;
				}
				catch (Exception e)
				{
					ConsoleEx.WriteLine(e);
					throw;
				}
			}
		}

		/// <summary>
		/// Returns true only when a client exists and Send reports success; in that case the
		/// pending flag is cleared.
		/// </summary>
		private async Task<bool> SendScheduleThroughWifi()
		{
			var request = RobotCommunications.OB.SetScheduleRequest(CleaningSchedule.Instance.RobotSchedule);
			if (client != null && await client.Send(request))
			{
				Data.HasScheduleLocalChanges = false;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Every status other than Normal, Medium and High, including unknown values, counts as
		/// low.
		/// </summary>
		public bool IsBatteryLow()
		{
			var status = Data.BatteryStatus;
			if (status == BatteryStatus.Normal || status == BatteryStatus.Medium || status == BatteryStatus.High)
				return false;
			return true;
		}

#pragma warning disable RECS0165 // Asynchronous methods should return a Task instead of void

		/// <summary>
		/// On each new cloud session, pending ScheduleV2 edits are pushed first, then an empty
		/// request fetches a full snapshot, then pending plain schedule edits are pushed. Setting
		/// the flag lets local discovery start without waiting for the session to end.
		/// </summary>
		private async void CloudClient_OnConnected(object sender, EventArgs e)
		{
			ConsoleEx.Log("");
			try
			{
				CleaningSchedule.MaybeSendLocalsChanges();
				if (CleaningSchedule.Instance.HasScheduleV2LocalChanges)
				{
					await SendScheduleV2ThroughCloud();
				}
				Data.LatestDataFromCloud = await cloudClient.AppUpdateAsync(new AppUpdateRequest() { });
				if (Data.HasScheduleLocalChanges)
				{
					await SendScheduleThroughCloud();
				}
				hasCompletedOneCloudUpdate = true;
			}
			catch (Exception ex)
			{
				ConsoleEx.WriteLine(ex);
			}
		}


		private void CloudClient_OnCleaningSessionUpdate(object sender, MapsSessionUpdateModel response)
		{
			// Goes through the singleton accessor, which returns this same object once it has been
			// constructed.
			RobotManager.Instance.OnSubscriptionUpdate(response);
		}

		/// <summary>
		/// Merges a partial cloud push into the cached snapshot: a field is copied only when it is
		/// non-null, so absent fields keep their old values. A push that arrives before OnConnected
		/// has stored a snapshot is logged and dropped.
		/// </summary>
		private void CloudClient_OnAppUpdateEvent(object sender, AppUpdateResponse response)
		{
			if (Data.LatestDataFromCloud == null)
			{
				ConsoleEx.WriteLine("Latest data is null, will run app update");
				ConsoleEx.LogInCloud(new Exception("Latest data is null, will run app update"), "not-good");
				return;
			}
			if (response.RobotStatus != null)
			{
				Data.LatestDataFromCloud.RobotStatus = response.RobotStatus.Value;
				// A status update carries its cleaning command with it, so the command is replaced
				// here even when the push holds none.
				Data.LatestDataFromCloud.CleaningCommand = response.CleaningCommand;
			}
			if (response.AcknowledgeMessages != null)
				Data.LatestDataFromCloud.AcknowledgeMessages = response.AcknowledgeMessages;
			if (response.BatteryStatus != null)
				Data.LatestDataFromCloud.BatteryStatus = response.BatteryStatus;
			if (response.CleaningCommand != null)
				Data.LatestDataFromCloud.CleaningCommand = response.CleaningCommand;
			if (response.Connected != null)
				Data.LatestDataFromCloud.Connected = response.Connected;
			if (response.EcoMode != null)
				Data.LatestDataFromCloud.EcoMode = response.EcoMode;
			if (response.FirmwareVersion != null)
				Data.LatestDataFromCloud.FirmwareVersion = response.FirmwareVersion;
			if (response.Language != null)
				Data.LatestDataFromCloud.Language = response.Language;
			if (response.MessageList != null)
				Data.LatestDataFromCloud.MessageList = response.MessageList;
			if (response.Mute != null)
				Data.LatestDataFromCloud.Mute = response.Mute;
			if (response.RobotName != null)
				Data.LatestDataFromCloud.RobotName = response.RobotName;
			// A cloud schedule is skipped while local edits are pending, and it reaches
			// CleaningSchedule only when there is no local link.
			if (response.Schedule != null && Data.HasScheduleLocalChanges == false)
			{
				Data.LatestDataFromCloud.Schedule = response.Schedule;
				if (Data.WifiConnected == false)
				{
					CleaningSchedule.Instance.RobotSchedule = response.Schedule;
				}
			}
			if (response.UpdateProgress != null)
				Data.LatestDataFromCloud.UpdateProgress = response.UpdateProgress.Value;
			if (response.UpgradeProgress != null)
				Data.LatestDataFromCloud.UpgradeProgress = response.UpgradeProgress.Value;

			if (response.CleanedAreasAvaiable != null)
			{
				CleanedAreasHandler.Instance.CleanedAreasAvaiable();
			}
			if (response.NumberOfMapSlots != null)
			{
				var handler = InteractiveMapsHandler.CurrentInstance();
				if (handler != null)
				{
					handler.NumberOfMapSlots = response.NumberOfMapSlots.Value;
				}
			}
			if (response.PersistentMaps != null)
			{
				var handler = InteractiveMapsHandler.CurrentInstance();
				if (handler != null)
				{
					Common.Model.Cloud.GetInteractiveMaps(handler.RobotID);
				}
			}
			if (response.PowerMode != null)
				Data.LatestDataFromCloud.PowerMode = response.PowerMode;
			if (response.RobotCapabilities != null)
				Data.LatestDataFromCloud.RobotCapabilities = response.RobotCapabilities;
			if (response.ScheduleV2 != null)
			{
				Data.LatestDataFromCloud.ScheduleV2 = response.ScheduleV2;
				CleaningSchedule.Instance.RobotSchedule2 = response.ScheduleV2;
			}
			// Runs after every merge, so changes in the cached snapshot are carried into Data.
			Data.UpdateFromLatestDataFromCloud();
		}

#pragma warning restore RECS0165 // Asynchronous methods should return a Task instead of void
	}



}
