/*
 * Response holding one robot identifier, exposed through the IIdentifyRobot contract.
 */
using BratazoCloud.Common.Models.Robot;

namespace Bratazo.Common.Api
{
    public class AddExistingRobotToAccountResponse : IIdentifyRobot
    {
        public string RobotID { get; set; }
    }
}
