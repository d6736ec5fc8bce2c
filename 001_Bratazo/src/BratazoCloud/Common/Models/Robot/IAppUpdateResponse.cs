/*
 * Robot state reported to the app: connection, firmware, schedule, status, battery, messages,
 * local password and capabilities. It also inherits the eco mode, mute and language settings from
 * ISettings. Almost every member is nullable or a reference.
 */
using Bratazo.Common.Api;
using System;
using System.Collections.Generic;

namespace BratazoCloud.Common.Models.Robot
{
    public interface IAppUpdateResponse : ISettings
    {
        bool? Connected { set; get; }

        String FirmwareVersion { set; get; }

        RobotScheduleObject Schedule { set; get; }

        int? CleaningCommand { get; set; }

        int? RobotStatus { set; get; }

        int? BatteryStatus { set; get; }

        bool? UpdateFirmware { set; get; }

        MessageList MessageList { get; set; }


        List<int> AcknowledgeMessages { set; get; }

        String RobotName { set; get; }

		String LocalRobotPassword { set; get; }

		DateTime? LocalRobotPasswordTimestamp { set; get; }

        int? UpgradeProgress { set; get; }

        /// <summary>
        /// UpgradeProgress is an integer and UpdateProgress a double, and both sit side by side in
        /// the contract.
        /// </summary>
        double? UpdateProgress { set; get; }

        int? PowerMode { get; set; }

        RobotCapabilitiesEx RobotCapabilities { set; get; }
    }
}
