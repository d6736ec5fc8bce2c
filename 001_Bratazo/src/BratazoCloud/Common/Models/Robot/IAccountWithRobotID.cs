using BratazoCloud.Common.Models.Account;

namespace BratazoCloud.Common.Models.Robot
{
    /// <summary>
    /// Implemented by requests that carry account credentials and name a robot.
    /// </summary>
    public interface IAccountWithRobotID : IAccountBase, IIdentifyRobot
    {
    }
}
