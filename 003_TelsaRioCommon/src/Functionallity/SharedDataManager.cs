/*
 * Lazily created singleton around one SharedData instance that holds per-robot details:
 * certificate thumbprints, local passwords and names. A thumbprint is read from the data and
 * downloaded from the cloud when it is missing or marked invalid. A local password is only
 * replaced by a newer one. Helpers cover logout, login and connection checks, and a firmware
 * update check limited to once every 12 hours.
 */
using TelsaRio.Common.Common;
using TelsaRio.Common.CleaningSessions;
using System;
using System.Threading.Tasks;

namespace TelsaRio.Common.Functionallity
{
    public sealed class SharedDataManager
    {
        private static SharedDataManager instance;

        public static SharedDataManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new SharedDataManager();
                }
                return instance;
            }
        }

        public readonly SharedData Data = new SharedData();

        private SharedDataManager()
        {
            instance = this;
        }

		// Secure socket cerificate

		public string GetThumbprint(string robotID)
		{
			return Data.GetThumbprint(robotID);
		}

        /// <summary>
        /// Turns any failure of the lookup or download into null, so callers must treat null as no
        /// thumbprint.
        /// </summary>
        public async Task<string> TryGetOrDownloadThumbprint(string robotID){
            try{
                return await GetOrDownloadThumbprintThrows(robotID);
            } catch (Exception){
                return null;
            }
        }

        public async Task<string> GetOrDownloadThumbprintThrows(string robotID)
		{
			string thumbprint = GetThumbprint(robotID);
			// A stored thumbprint is reused unless it is blank or its status is Invalid; otherwise
			// it is fetched and saved, replacing the old value.
			if (string.IsNullOrWhiteSpace(thumbprint) || Data.GetThumbprintStatus(robotID) == ThumbprintStatus.Invalid)
			{
				thumbprint = await Common.Model.Cloud.GetCertificate(robotID);
				Data.SetThumbprint(robotID, thumbprint);
			}
			return thumbprint;
		}

		// Other methods
		public static async Task LogoutAsync(){
            // Cached cleaning sessions are cleared and the robot disconnected before the stored
            // data is logged out.
            CleaningSessionsHandler.Instance.ClearCache();
			await RobotManager.Instance.Disconnect();
			Instance.Data.Logout();
        }

		public string GetLocalRobotPassword(string robotId)
		{
			LocalRobotPassword robotPassword = Data.GetLocalRobotPassword(robotId);
			if (robotPassword == null)
			{
				// An unknown robot gives an empty string, not null.
				return "";
			}
			return robotPassword.Password;
		}
		public void SetLocalRobotPassword(string robotId, string password)
		{
			SetLocalRobotPassword(robotId, password, DateTime.UtcNow);
		}
		public void SetLocalRobotPassword(string robotId, string password, DateTime? timestamp)
		{
			// A null timestamp becomes DateTime.MinValue, which never beats a stored password, so
			// it only takes effect when none is stored yet.
			SetLocalRobotPassword(robotId, password, timestamp.GetValueOrDefault());
		}
		public void SetLocalRobotPassword(string robotId, string password, DateTime timestamp)
		{
			LocalRobotPassword oldPassword = Data.GetLocalRobotPassword(robotId);
			if (oldPassword != null)
			{
				// Replaces only when strictly newer: a password dated 10:00 replaces one from
				// 09:00, while an equal or earlier timestamp is ignored.
				if ((timestamp - oldPassword.PasswordTimestamp) > TimeSpan.Zero)
				{
					Data.SetLocalRobotPassword(robotId, new LocalRobotPassword(password, timestamp));
				}
			}
			else {
				Data.SetLocalRobotPassword(robotId, new LocalRobotPassword(password, timestamp));
			}
		}

        public string GetRobotName(string robotId)
		{
			if (robotId == null)
			{
				return "3Dvision robot"; // Can Happen sometimes. No time to find out exactly when
			}
            // An unknown name falls back to the same default as a null ID.
            return Data.GetName(robotId) ?? "3Dvision robot";
		}

		public void SetRobotName(string robotId, string robotName)
		{
			Data.SetName(robotId, robotName);
		}

        public static bool IsLoggedIn(){
			return Common.Model.Cloud.IsLoggedIn;
		}

        public static bool IsRobotConnected(){
            // Counts as connected whenever a robot ID is stored, without checking the live
            // connection.
            return !String.IsNullOrEmpty(Instance.Data.RobotID);
        }

		public static async Task<bool> TryCheckForFirmware()
		{
			try  {
                var data = Instance.Data;
                // Check for software update every 12 hours
                if (DateTime.Now - data.LastFirmwareUpdateCheck > TimeSpan.FromHours(12))
                {
                    var softwareUpdate = await Common.Model.Cloud.IsFirmwareUpdateAvailable();
                    // The check time is saved only after the cloud call returns, so a failed call
                    // leaves it unchanged and the next call tries again.
                    data.LastFirmwareUpdateCheck = DateTime.Now;
                    // Returns true only when this call found an update; within 12 hours of the
                    // last check it returns false without asking the cloud.
                    if (softwareUpdate){
						return true;
					}
                }
			}
			catch (Exception e){
                ConsoleEx.WriteLine(e);
			}
			return false;
		}
    }
}
