using System.Linq;
using System.Threading.Tasks;
using Android.Widget;
using BratazoCloud.Common.Models.Robot;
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

        /// <summary>
        /// Compares the shown text with the translation of the status key; for example, Cleaning is
        /// looked up as RobotStatus_Cleaning.
        /// </summary>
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
            // The play button has to be shown, because Tap refuses views that are hidden.
            Assert.True(Phone.WaitFor(() => RobotManager.Instance.Scope.Data.WifiConnected && Find<Android.Views.View>(Resource.Id.fabPlay)?.IsShown == true));

            Tap(Resource.Id.fabPlay);
            Assert.True(Phone.WaitFor(() => StatusShown(RobotStatus.Cleaning)));
            Tap(Resource.Id.fabPause);
            Assert.True(Phone.WaitFor(() => StatusShown(RobotStatus.PausedCleaning)));
            Tap(Resource.Id.fabHome);
            Assert.True(Phone.WaitFor(() => StatusShown(RobotStatus.Return)));
        }

        /// <summary>
        /// A robot that the cloud reports offline is searched for 18 s; the label's refresh then
        /// says that it is not available.
        /// </summary>
        [Fact]
        public void OfflineRobotIsNotAvailableAfterTheSearch()
        {
            PickRobot("owner@example.com", "Kitchen");
            var refreshed = new TaskCompletionSource<string>();
            // The scope is built and subscribed on the phone's thread, and its first status key is
            // returned at once.
            var shown = Phone.Run(() =>
            {
                var scope = new RobotScope(new RobotData());
                scope.Data.LatestDataFromCloud = new AppUpdateResponse { Connected = false };
                // Only the first change of the status key is kept, because TrySetResult ignores
                // every later one.
                scope.PropertyChanged += (sender, e) =>
                {
                    if (e.PropertyName == nameof(RobotScope.DashboardStatusTextKey))
                    {
                        refreshed.TrySetResult(scope.DashboardStatusTextKey);
                    }
                };
                return scope.DashboardStatusTextKey;
            });

            Assert.Equal("SearchingForRobot", shown);
            // Allows 30 s for the 18 s search to run out.
            Assert.True(refreshed.Task.Wait(30000));
            Assert.Equal("RobotNotAvailable", refreshed.Task.Result);
        }

        [Fact]
        public void WrongLocalRobotPasswordIsRefusedAndLogged()
        {
            // The password is stored before Garage is picked and expires ten years ahead, so it is
            // the one used to connect.
            SharedDataManager.Instance.SetLocalRobotPassword("T4", "00000000", System.DateTime.UtcNow.AddYears(10));
            PickRobot("owner@example.com", "Garage");

            Assert.True(Phone.WaitFor(() => ConsoleEx.DeveloperLog.Any(line => line.Contains("responseCode WrongLocalRobotPassword"))));
            // Checked right after the log line appears: the local link must not be up.
            Assert.False(RobotManager.Instance.Scope.Data.WifiConnected);
        }
    }
}
