using System.Linq;
using Android.Widget;
using StandIn;
using TelsaRio.Common.Common;
using TelsaRio.Common.Common.Model;
using TelsaRio.Common.Functionallity;
using TelsaRio.Droid;
using Xunit;
using static TelsaRio.Tests.Finger;

namespace TelsaRio.Tests
{
    [Collection("phone")]
    public class RobotTests
    {
        // owner@example.com owns Kitchen (T1) and Garage (T4) in the test script.
        private static string Shown(int id) => Find<TextView>(id)?.Text;

        private static bool StatusShown(RobotStatus status) => Shown(Resource.Id.textCommandStatus) == Language.Get("RobotStatus_" + status);

        [Fact]
        public void PickedRobotIsConnectedAndItsStatusShown()
        {
            PickRobot("owner@example.com", "Kitchen");

            Assert.True(Phone.WaitFor(() => RobotManager.Instance.Scope.Data.WifiConnected));
            Assert.True(Phone.WaitFor(() => Shown(Resource.Id.textRobotName) == "Kitchen" && StatusShown(RobotManager.Instance.Scope.Data.RobotStatus.Value)));
            Assert.True(RobotManager.Instance.Scope.Data.IsBatteryStatusSet);
        }

        [Fact]
        public void StartPauseAndHomeReachTheRobotAndShow()
        {
            PickRobot("owner@example.com", "Kitchen");
            Assert.True(Phone.WaitFor(() => RobotManager.Instance.Scope.Data.WifiConnected && Find<Android.Views.View>(Resource.Id.fabPlay)?.IsShown == true));

            Tap(Resource.Id.fabPlay);
            Assert.True(Phone.WaitFor(() => StatusShown(RobotStatus.Cleaning)));
            Tap(Resource.Id.fabPause);
            Assert.True(Phone.WaitFor(() => StatusShown(RobotStatus.PausedCleaning)));
            Tap(Resource.Id.fabHome);
            Assert.True(Phone.WaitFor(() => StatusShown(RobotStatus.Return)));
        }

        [Fact]
        public void WrongLocalRobotPasswordIsRefusedAndLogged()
        {
            SharedDataManager.Instance.SetLocalRobotPassword("T4", "00000000", System.DateTime.UtcNow.AddYears(10));
            PickRobot("owner@example.com", "Garage");

            Assert.True(Phone.WaitFor(() => ConsoleEx.DeveloperLog.Any(line => line.Contains("responseCode WrongLocalRobotPassword"))));
            Assert.False(RobotManager.Instance.Scope.Data.WifiConnected);
        }
    }
}
