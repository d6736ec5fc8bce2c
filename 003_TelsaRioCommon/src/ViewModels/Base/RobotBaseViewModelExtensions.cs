/*
 * Decides which battery states count as too low and builds the warning text for them.
 * LocalizedText fills the localized error template with the current robot's battery text from
 * RobotManager, not with text derived from the value passed in.
 */
using TelsaRio.Common.Common;
using TelsaRio.Common.Common.Model;
using TelsaRio.Common.Functionallity;
using TelsaRio.Common.Services;

namespace TelsaRio.Common.ViewModels.Base
{
    public static class RobotBaseViewModelExtensions
    {
        public static bool IsTooLow(this BatteryStatus batteryStatus)
        {
            // Low, CriticalLow and Dead return true; every other state returns false.
            switch (batteryStatus)
            {
                case BatteryStatus.CriticalLow:
                case BatteryStatus.Dead:
                case BatteryStatus.Low:
                    return true;
                default:
                    return false;
            }
        }

        public static string LocalizedText(this BatteryStatus batteryStatus)
        {
            if (batteryStatus.IsTooLow())
            {
                return string.Format(Language.Get("BatteryStatus_ErrorText"), RobotManager.Instance.Scope.Data.BatteryStatusAsText);
            }
            else
            {
                return "";
            }
        }
    }
}
