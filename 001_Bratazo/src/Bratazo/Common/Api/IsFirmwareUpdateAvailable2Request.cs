/*
 * Request identifying a robot and an account, plus the caller's language, app version and device
 * platform.
 */
using BratazoCloud.Common.Models.Account;
using BratazoCloud.Common.Models.Robot;
using System;

namespace Bratazo.Common.Api
{
    public class IsFirmwareUpdateAvailable2Request : IIdentifyRobot, IAccountWithRobotID
    {
        public String Email { set; get; }
        public String AccountPassword { set; get; }
        public String RobotID { set; get; }

		public String Language { set; get; }
		public DevicePlatform Platform { set; get; }

		public string AppVersion { get; set; }
	}

	/// <summary>
	/// Android is numbered 1 and iOS 2, so a default value of 0 names neither platform.
	/// </summary>
	public enum DevicePlatform { Android = 1, iOS = 2 }
}
