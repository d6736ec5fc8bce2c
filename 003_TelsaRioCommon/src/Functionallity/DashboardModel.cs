/*
 * Enumerations describing the dashboard's display state: which animation runs, the robot image and
 * its colour finish, and how the battery indicator is drawn.
 */
namespace TelsaRio.Common.Functionallity
{
    public enum DashboardAnimation
    {
        Charging,
        Cleaning,
        None
    }

    public enum DashboardRobotImageColor
    {
        ShaleGreyStatin,
        MahoganySatin,
        BrightSilverSatin,
        SoftSantSatin,
        IndigoBlueSatin
    }

    public enum DashboardRobotImage
    {
        Active,
        Inactive
    }

    public enum BatteryGuiStatus
    {
        None,
        ZeroBars,
        BlinkingZeroBars,
        AnimatedOneToFive,
        FiveBars,
    }
}
