using System;

namespace BratazoCloud.Common.Models.Robot
{
    /// <summary>
    /// Implemented by requests and responses that name a robot.
    /// </summary>
    public interface IIdentifyRobot
    {
        /// <summary>
        /// Unique identifier for a robot
        /// </summary>
        String RobotID { set; get; }
    }
}
