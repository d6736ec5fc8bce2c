/*
 * Static facade exposing app-wide values: the platform reported by the registered PlatformSpecific
 * implementation, the developer and retired flags read from SharedDataManager's data, and a
 * settable flag.
 */
using Bratazo.Common;
using TelsaRio.Common.Functionallity;
using System;

namespace TelsaRio.Common.Common
{
    public class App
    {
        public static Bratazo.Common.Api.DevicePlatform Platform{
            get{
				// Reads the registered implementation on every call, so it fails if
				// PlatformSpecific.Instance has not been assigned yet.
				return TelsaRio.Common.Common.PlatformSpecific.Instance.Platform;
            }
        }

        static public bool IsDeveloper
        {
            get {
                return SharedDataManager.Instance.Data.IsDeveloper;
            }
        }

		public static string BuildInfo
		{
			get
			{
                return "";
			}
		}

        public static bool IsLANNEREL { get; set; } = false;

        public static bool IsRetired
        {
            get
            {
                return SharedDataManager.Instance.Data.IsRetired;
            }
        }

        /// <summary>
        /// A new GUID is made once when the class is first used, so the value differs on each run
        /// of the app but stays fixed within a run.
        /// </summary>
        public static String Author { get; } = Guid.NewGuid().ToString();

        public App(){
        }
	}
}
