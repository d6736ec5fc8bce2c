/*
 * Robot state with a Platform only this assembly can set, and an UpdateFirmware flag.
 */
namespace TelsaRio.Common.Common.Model {
  using BratazoCloud.Common.Models.Robot;

  public class RobotCommVacuum : RobotBase {
    public RobotCommVacuum() : base() { }
    public string Platform { get; internal set; }
    public bool? UpdateFirmware { get; set; }
  }
}
