/*
 * Settings and commands that an app update request can carry, along with a list of acknowledged
 * message numbers. Every member is either nullable or a reference, so each one can be left null.
 */
using System.Collections.Generic;

namespace BratazoCloud.Common.Models.Robot
{
    public interface IAppUpdateRequestBare
    {
        List<int> AcknowledgeMessages { get; set; }

		int? CleaningCommand { get; set; }
        bool? EcoMode { get; set; }
        string Language { get; set; }
        bool? Mute { get; set; }
        string RobotName { get; set; }

        RobotScheduleObject Schedule { get; set; }
        bool? UpdateFirmware { get; set; }
    }
}
