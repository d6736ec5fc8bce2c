/*
 * Locates a robot on the local network by sending UDP address requests and waiting for a matching
 * reply. Each attempt creates a FindRobot2, which binds a receive socket, starts listening at once
 * and exposes the result as its FoundRobot task, while a search routine sends requests through
 * Send. Find races that reply against the caller's stop task and the end of the search routine.
 * FindRobot repeats attempts with a fresh finder until a robot answers or stop completes, and a
 * reply whose GAR differs from the expected value raises a localized error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading.Tasks;

using TelsaRio.Common.Common;
using TelsaRio.Common.Common.Model;
using TelsaRio.Common.Functionallity;
using TelsaRio.Common.Services;

namespace TelsaRio.Common.RobotCommunications
{
	public static class FindRobot2Helper
	{
		#region Static

		/// <summary>
		/// Pauses in milliseconds: SHORT between sends in a burst, MEDIUM as the grace period after
		/// a search routine ends, LONG between rounds of NormalSearch.
		/// </summary>
		public static int SHORT = 100;
		public static int MEDIUM = 1000;
		public static int LONG = 5000;

		public static async Task<FoundRobot> FindPhase1(string targetRobotID, Task stop, bool ignoreGAR = false)
		{
			return await FindRobot(targetRobotID, stop, Phase1Search, OB.GAR.SETUP, ignoreGAR);
		}

		public static async Task<FoundRobot> FindPhase2(string targetRobotID, Task stop)
		{
			return await FindRobot(targetRobotID, stop, Phase2Search, OB.GAR.SETUP_PHASE2, false);
		}

		/// <summary>
		/// One first-time pass runs before the repeating NormalSearch loop; a robot found in that
		/// pass that is not in the NORMAl state raises the same error as FindRobot.
		/// </summary>
		public static async Task<FoundRobot> FindNormal(string targetRobotID, Task stop)
		{
			var firstTimeFound = await Find(targetRobotID, stop, NormalFirstTimeSearch);
			if (firstTimeFound != null)
			{
				if(firstTimeFound.GAR != OB.GAR.NORMAl)
				{
					throw new LocalizedException("ErrorSetupPhase");
				}
				return firstTimeFound;
			}

			return await FindRobot(targetRobotID, stop, NormalSearch, OB.GAR.NORMAl);
		}

		static async Task<FoundRobot> FindRobot(string targetRobotID, Task stop, Func<FindRobot2, Task> searchingAction, uint targetGar, bool ignoreGAR = false)
		{
			// Keeps trying only while stop is still WaitingForActivation, the status a pending
			// promise-style task such as one from a TaskCompletionSource reports; any other status
			// ends the loop with null. A found robot whose GAR differs from targetGar throws
			// unless ignoreGAR is set.
			while (stop.Status == TaskStatus.WaitingForActivation)
			{
				var found = await Find(targetRobotID, stop, searchingAction);
				if (found != null)
				{
					if(found.GAR != targetGar && !ignoreGAR)
                    {
						throw new LocalizedException("ErrorSetupPhase");
                    }
					return found;
				}
			}
			return null;
		}

		/// <summary>
		/// Sends to the last known address 20 times, 100 ms apart (about 2 s), then sweeps every
		/// PossibleRemotes address 10 times, then runs a full NormalSearch. A missing or unparsable
		/// last known address skips the first step.
		/// </summary>
		static async Task NormalFirstTimeSearch(FindRobot2 finder)
		{
			var d = SharedDataManager.Instance.Data;
			if (IPAddress.TryParse(d.GetLastKnownIPAddress(finder.TargetRobotID), out IPAddress previousIP))
			{
				FindRobot2Address direct = new FindRobot2Address(previousIP, false);

				// the first few times we only search the last known ip address...
				ConsoleEx.WriteLine($"Will only search last known 2 seconds: {previousIP}");
				for (int i = 0; i < 20; i++)
				{
					await finder.Send(direct);
					await Task.Delay(SHORT);
				}
			}

			var remotes = PossibleRemotes().ToArray();

			for (int i = 0; i < 10; i++)
			{
				foreach (var r in remotes)
				{
					await finder.Send(r);
				}
				await Task.Delay(SHORT);
			}

			await NormalSearch(finder);
		}

		/// <summary>
		/// Sends to the shared broadcast address and, when one parses, the last known address, in 6
		/// rounds with 5 s between them, so one pass takes about 25 s plus the 1 s grace in
		/// SafeSearch.
		/// </summary>
		static async Task NormalSearch(FindRobot2 finder)
		{
			var d = SharedDataManager.Instance.Data;
			List<FindRobot2Address> addressList = new List<FindRobot2Address>();
			addressList.Add(SharedDataManager.Instance.Data.BroadcastAddress);
			if (IPAddress.TryParse(d.GetLastKnownIPAddress(finder.TargetRobotID), out IPAddress previousIP))
			{
				addressList.Add(new FindRobot2Address(previousIP, false));
				ConsoleEx.WriteLine($"Will search last known: {previousIP}");
			}

			for (int i = 0; i < 6; i++)
			{
				if (i > 0)
				{
					await Task.Delay(LONG);
				}

				foreach (var target in addressList)
				{
					await finder.Send(target);
				}
			}
		}

		/// <summary>
		/// 100 rounds, 100 ms apart, each sending to both the broadcast and the access point
		/// address, roughly 10 s per attempt. Both are built from strings, so Broadcast is set only
		/// when the text ends in 255.
		/// </summary>
		static async Task Phase1Search(FindRobot2 finder)
		{
			FindRobot2Address broadcast = new FindRobot2Address(SharedDataManager.Instance.Data.BroadcastAddress);
			// Sent straight to the robot's access point during the first setup phase as well as by
			// broadcast.
			FindRobot2Address direct = new FindRobot2Address(SharedDataManager.Instance.Data.RobotAccessPointAddress);

			for (int i = 0; i < 100; i++)
			{
				await finder.Send(broadcast);
				await finder.Send(direct);
				await Task.Delay(SHORT);
            }
		}

		static async Task Phase2Search(FindRobot2 finder)
		{

			FindRobot2Address broadcast = new FindRobot2Address(SharedDataManager.Instance.Data.BroadcastAddress);

			for (int i = 0; i < 30; i++)
			{
				await finder.Send(broadcast);
				await Task.Delay(SHORT);
			}

			var remotes = PossibleRemotes().ToArray();
			if (remotes.Length > 0)
			{
				for (int i = 0; i < 20; i++)
				{
					foreach (var r in remotes)
					{
						await finder.Send(r);
					}
					await Task.Delay(SHORT);
				}
			}
		}

		/// <summary>
		/// Exceptions from the routine are logged and dropped, including the
		/// ObjectDisposedException Send throws once the finder is disposed. The 1 s delay keeps
		/// searchTask pending so replies to the last requests can still win the race in Find.
		/// </summary>
		static async Task SafeSearch(FindRobot2 finder, Func<FindRobot2, Task> searchingAction)
		{
			try
			{
				await searchingAction(finder);
			}
			catch (Exception ex)
			{
				ConsoleEx.WriteLine("Ignore exception: " + ex.Message);
			}
			await Task.Delay(MEDIUM);
		}

		/// <summary>
		/// Returns the robot only when FoundRobot finishes first with a non-null result. If stop or
		/// the search routine finishes first, null is returned and disposing the finder closes its
		/// socket; the routine may keep running, its sends failing quietly in SafeSearch.
		/// </summary>
		static async Task<FoundRobot> Find(string targetRobotID, Task stop, Func<FindRobot2, Task> searchingAction)
		{
			using (var finder = new FindRobot2(targetRobotID))
			{
				Task searchTask = SafeSearch(finder, searchingAction);
				var finished = await Task.WhenAny(new Task[] { stop, finder.FoundRobot, searchTask });
				if (finished == finder.FoundRobot)
				{
					FoundRobot found = await finder.FoundRobot;
					if (found != null)
					{
						return found;
					}
				}
			}
			return null;
		}

		static bool GetMyIPAddress(out IPAddress ipaddress, out IPAddress mask)
		{
			foreach (NetworkInterface n in NetworkInterface.GetAllNetworkInterfaces())
			{
				if (n.NetworkInterfaceType != NetworkInterfaceType.Wireless80211 &&
				n.NetworkInterfaceType != NetworkInterfaceType.Ethernet)
					continue;

				foreach (UnicastIPAddressInformation i in n.GetIPProperties().UnicastAddresses)
				{
					if (i.Address.AddressFamily == AddressFamily.InterNetwork)
					{
						ipaddress = i.Address;
						mask = i.IPv4Mask;
						return true;
					}
				}
			}
			ipaddress = mask = null;
			return false;
		}

		static void GetRange(byte[] ip, byte[] mask, out byte[] network, out byte[] broadcast)
		{
			int length = ip.Length;
			broadcast = new byte[length];
			network = new byte[length];
			for (int i = 0; i < length; i++)
			{
				broadcast[i] = (byte)(ip[i] | (mask[i] ^ 255));
				network[i] = (byte)(ip[i] & (mask[i]));
			}
		}

		/// <summary>
		/// Yields the configured broadcast address first, then, when a Wi-Fi or Ethernet IPv4
		/// address is found, the computed subnet broadcast and one direct address per host in the
		/// last byte. The sequence is lazy, so callers materialize it once with ToArray.
		/// </summary>
		static IEnumerable<FindRobot2Address> PossibleRemotes()
		{
			yield return (FindRobot2Address)SharedDataManager.Instance.Data.BroadcastAddress;

			IPAddress me, mask;
			if (!GetMyIPAddress(out me, out mask))
			{
				yield break;
			}

			var meBytes = me.GetAddressBytes();
			var maskBytes = mask.GetAddressBytes();

			if (meBytes.Length != 4 || maskBytes.Length != 4)
			{
				yield break;
			}

			GetRange(meBytes, maskBytes, out var networkBytes, out var broadcastBytes);

			yield return new FindRobot2Address
			{
				IPAddress = new IPAddress(broadcastBytes),
				Broadcast = true
			};

			// Only the last byte is scanned, so for masks wider than /24 only the device's own /24
			// is covered. With .0 and .255 this runs .1 to .254.
			byte lowest = (byte)(networkBytes[3] + 1);
			byte highest = (byte)(broadcastBytes[3] - 1);
			for (int b = lowest; b <= highest; b++)
			{
				yield return new FindRobot2Address
				(
					new IPAddress(new byte[] { meBytes[0], meBytes[1], meBytes[2], (byte)b }),
					false
				);
			}
		}

		#endregion
	}

	public class FindRobot2 : IDisposable
	{
		/// <summary>
		/// Every GET_ADDRESS_RESPONSE sender seen by this finder, keyed by RobotID; only the first
		/// reply per ID is stored.
		/// </summary>
		public readonly Dictionary<string, FoundRobot> AllFound = new Dictionary<string, FoundRobot>();

		bool disposed = false;
		UdpClient receiver;
		readonly uint port;
		readonly uint protocolVersion;

		readonly byte[] getAdressRequestBytes;
		readonly int getAdressRequestBytesLength;

		public readonly string TargetRobotID;
		public readonly Task<FoundRobot> FoundRobot;

		/// <summary>
		/// The receive socket binds to a port the system picks; that port number is passed into the
		/// request bytes, built once and reused by every Send. Receiving starts before any request
		/// goes out.
		/// </summary>
		public FindRobot2(string targetRobotID)
		{
			this.TargetRobotID = targetRobotID;

			protocolVersion = OB.ProtocolVersions[0];
			receiver = new UdpClient(0);
			port = (uint)((IPEndPoint)receiver.Client.LocalEndPoint).Port;
			getAdressRequestBytes = OB.GetAdressRequest(port).GetBytesToSend(protocolVersion);
			getAdressRequestBytesLength = getAdressRequestBytes.Length;
			FoundRobot = StartRecieving();
		}

		/// <summary>
		/// Returns the first valid reply from the target robot, or from any robot when
		/// TargetRobotID is null; an empty datagram returns null and a datagram that fails to parse
		/// is logged and skipped. The finally block disposes on every exit, so after a hit Send
		/// refuses further requests.
		/// </summary>
		async Task<FoundRobot> StartRecieving()
		{
			try
			{
				while (!disposed)
				{
					UdpReceiveResult r = await receiver.ReceiveAsync();
					if (r.Buffer == null || r.Buffer.Length == 0)
					{
						return null;
					}

					try
					{
						var ob = OB.Network.GetValidatedOB(new BratazoBinary(r.Buffer, protocolVersion));
						if (ob?.header?.minor == OBMinor.GET_ADDRESS_RESPONSE)
						{
							FoundRobot fr = new FoundRobot { IPAdress = r.RemoteEndPoint.Address };
							OB.GetAdressResponse(ob, out fr.RobotIDRef, out fr.RobotName, out fr.GAR);

							if (!AllFound.ContainsKey(fr.RobotID))
							{
								ConsoleEx.WriteLine($"GET_ADDRESS_RESPONSE, RobotID={fr.RobotIDRef}, RobotName={fr.RobotName}, GAR={fr.GAR}, IP={fr.IPAdress}");
								AllFound.Add(fr.RobotID, fr);
							}

							if (TargetRobotID == null || fr.RobotID == TargetRobotID)
							{
								return fr;
							}
						}
					}
					catch (Exception ex)
					{
						ConsoleEx.WriteLine(ex);
					}
				}
			}
			catch (ObjectDisposedException)
			{
			   //We're disposed. This happens when we're done.
			   ConsoleEx.WriteLine("udp client disposed");
			}
			catch (Exception t)
			{
				ConsoleEx.WriteLine(t);
			}
			finally
			{
				Dispose();
			}
			return null;
		}

		/// <summary>
		/// Each request leaves from its own short-lived socket to the fixed server UDP port. Send
		/// errors are swallowed so one unreachable host does not stop a sweep, but a disposed
		/// finder throws.
		/// </summary>
		public async Task Send(FindRobot2Address address)
		{
			if (disposed)
			{
				throw new ObjectDisposedException(nameof(FindRobot2));
			}
			try
			{
				using (UdpClient udpClient = new UdpClient(0))
				{
					if (address.Broadcast)
					{
						udpClient.EnableBroadcast = true;
					}

					udpClient.Connect(address.IPAddress, OB.ServerUdpListenPort);
					await udpClient.SendAsync(getAdressRequestBytes, getAdressRequestBytesLength);
				}
			}
			catch
			{
				//ignore it
			}
		}

		/// <summary>
		/// Runs twice after a hit, from StartRecieving's finally block and from the using in Find;
		/// the second call finds receiver already null.
		/// </summary>
		public void Dispose()
		{
			try
			{
				disposed = true;
				receiver?.Close();
				receiver = null;
			}
			catch (Exception ex)
			{
				ConsoleEx.WriteLine(ex);
				ConsoleEx.LogInCloud(ex, new List<string> { "FindRobot2Dispose", "shouldnothappen" });
			}
		}
	}

	public class FindRobot2Address
	{
		public IPAddress IPAddress { get; set; }
		public bool Broadcast { get; set; }

		public FindRobot2Address()
		{

		}

		public FindRobot2Address(IPAddress ipAddress, bool broadcast)
		{
			this.IPAddress = ipAddress;
			this.Broadcast = broadcast;
		}

		public FindRobot2Address(string ipAddress)
		{
			this.IPAddress = IPAddress.Parse(ipAddress);
			this.Broadcast = ipAddress.EndsWith("255", StringComparison.Ordinal);
		}

		public static implicit operator FindRobot2Address(string s)
		{
			return new FindRobot2Address(s);
		}

		public override string ToString()
		{
			return $"[FindRobot2Address: IPAddress={IPAddress}, Broadcast={Broadcast}]";
		}
	}

	public class FoundRobot : INetworkRobot
	{
		/// <summary>
		/// A field so it can be passed as an out argument when a reply is parsed; the RobotID
		/// property reads and writes the same value.
		/// </summary>
		public string RobotIDRef;
		public string RobotID
		{
			get
			{
				return RobotIDRef;
			}
			set
			{
				RobotIDRef = value;
			}
		} //...but need that for INetworkRobot
		public string RobotName;
		public IPAddress IPAdress { get; set; }
		public uint GAR;

		public readonly DateTime CreatedTimestamp;
		public FoundRobot()
		{
			CreatedTimestamp = DateTime.Now;
		}
	}
}
