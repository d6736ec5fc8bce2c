/*
 * Request carrying account email and password together with the RobotID that IIdentifyRobot
 * requires.
 */
using System;

using BratazoCloud.Common.Models.Robot;

namespace Bratazo.Common.Api
{
    public class RemoveRobotFromAccountRequest : IIdentifyRobot, IAccountWithRobotID
    {
        public String Email { set; get; }
        public String AccountPassword { set; get; }
        public String RobotID { set; get; }
    }
}
