/*
 * Robot state sent together with account email and password, plus a nullable Connected flag.
 */
namespace TelsaRio.Common.Common.Model {
  using BratazoCloud.Common.Models.Robot;

  public class RobotCommApp : RobotBase, IAccountBase {
    public RobotCommApp() { }
    public bool? Connected { get; set; }
    public string Email { get; set; }
    public string AccountPassword { get; set; }
  }
}
