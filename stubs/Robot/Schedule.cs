// Stand-in of the robot (a device that cannot be had here): the weekly schedule of a robot with
// maps (ScheduleV2), which the cloud keeps for it and hands to its apps as the app last set it.
using Bratazo.Common.InteractiveMaps;
using BratazoCloud.Common.Models.Robot;

namespace StandIn.Robot
{
    public partial class RobotState
    {
        /// <summary>Null until an app sets one.</summary>
        public ScheduleV2 ScheduleV2 { get; private set; }

        public void SetScheduleV2(ScheduleV2 schedule)
        {
            lock (gate)
            {
                ScheduleV2 = schedule;
            }
            Changed?.Invoke(this, new AppUpdateResponse { ScheduleV2 = schedule });
        }
    }
}
