/*
 * Adds a settable RobotID to the cloud's app update response so it satisfies IIdentifyRobot.
 */
namespace TelsaRio.Common.Common.Model
{
  using BratazoCloud.Common.Models.Robot;
  using Newtonsoft.Json;

  public class AppUpdateResponseWithID : AppUpdateResponse, IIdentifyRobot
  {
    public AppUpdateResponseWithID()
    {
    }
    public string RobotID { get; set; }
  }
}
