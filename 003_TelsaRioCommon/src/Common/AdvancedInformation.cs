/*
 * Gathers a list of localized label and value pairs describing the current robot, read from the
 * RobotManager scope and the shared data. Nothing is added when the scope is not connected.
 * Connection mode, IP address, the developer-only timestamp and battery status appear only while
 * the robot is also available. Product number and serial number are cut from fixed positions of
 * the robot ID by GetPNC and GetSerialNr, and a missing value shows the localized "unknown" text.
 */
using TelsaRio.Common.Functionallity;
using System.Collections.Generic;
using System.Globalization;

namespace TelsaRio.Common.Common
{
	public static class AdvancedInformation
    {
        public static List<KeyValuePair<string, string>> CollectRobotInformation()
        {
            var list = new List<KeyValuePair<string, string>>();
            var scope = RobotManager.Instance.Scope;

            // An unconnected scope yields an empty list, not null.
            if (!scope.IsConnected)
            {
                return list;
            }
            
            list.Add(new KeyValuePair<string, string>(Language.Get("RobotID"), scope.RobotId));
			list.Add(new KeyValuePair<string, string>(Language.Get("IsAvailable"), scope.IsAvailable ? Language.Get("Yes") : Language.Get("No")));

			if (scope.IsAvailable)
            {
				list.Add(new KeyValuePair<string, string>(Language.Get("ConnectedMode"), scope.Data.WifiConnected ? Language.Get("ThoughHomeWiFi") : Language.Get("ThroughCloud")));
				list.Add(new KeyValuePair<string, string>(Language.Get("RobotIPAddress"), RobotManager.Instance.IPAddress ?? Language.Get("unknown")));
            }

			list.Add(new KeyValuePair<string, string>(Language.Get("PNC"), GetPNC(scope.RobotId) ?? Language.Get("unknown")));
			list.Add(new KeyValuePair<string, string>(Language.Get("SerialNr"), GetSerialNr(scope.RobotId) ?? Language.Get("unknown")));

			if (scope.IsAvailable)
			{
                if(SharedDataManager.Instance.Data.IsDeveloper) {
                    list.Add(new KeyValuePair<string, string>(Language.Get("Timestamp"), System.DateTime.Now.ToString(CultureInfo.InvariantCulture)));
				}

				// The text key is built from the status value, so status S looks up
				// "BatteryStatus_Value_S"; each possible status needs its own localized entry.
				list.Add(new KeyValuePair<string, string>(Language.Get("BatteryStatus"), scope.Data.IsBatteryStatusSet ? Language.Get("BatteryStatus_Value_"+scope.Data.BatteryStatus) : Language.Get("unknown")));
			}

            return list;
        }

        public static string GetPNC(string robotID)
        {
            // Takes the first 9 characters; a null or shorter ID returns null, which the caller
            // shows as "unknown".
            if (robotID == null || robotID.Length < 9){
				return null;
            }
            return robotID.Substring(0, 9);
        }

        public static string GetSerialNr(string robotID)
        {
			// The serial is the 8 characters at positions 9 to 16, so at least 17 are needed; for
			// the 20-character ID "ABCDEFGHI12345678XYZ" the PNC is "ABCDEFGHI" and the serial
			// "12345678".
			if (robotID == null || robotID.Length < 17){
				return null;
            }

			return robotID.Substring(9, 8);
        }
    }
}
