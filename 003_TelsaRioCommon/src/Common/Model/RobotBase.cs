/*
 * Abstract robot state shared by app and vacuum messages. It adds name, firmware, command, status,
 * battery, schedules and messages to RobotMember's credentials, with nullable values that can stay
 * unset.
 */
namespace TelsaRio.Common.Common.Model {
  using BratazoCloud.Common.Models.Robot;
  using Bratazo.Common.InteractiveMaps;
  using System.Collections.Generic;

  public abstract class RobotBase : RobotMember {
    protected RobotBase() { }
    public string RobotName { get; set; }
    public string FirmwareVersion { get; set; }
    public CleaningCommand? CleaningCommand { get; set; }
    public RobotStatus? RobotStatus { get; set; }
    public int? BatteryStatus { get; set; }
    public RobotScheduleObject Schedule { get; set; }
    public ScheduleV2 ScheduleV2 { get; set; }
    public MessageList MessageList { get; set; }
    public List<int> AcknowledgeMessages { get; set; }
  }
}
