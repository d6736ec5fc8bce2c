/*
 * Drives the robot settings screens for robots owned by fixed accounts. Each test first selects
 * the account's robot with PickRobot. OpenSettings then waits until the dashboard knows the
 * robot's settings and opens them from the left menu. The tests rename the robot and see the new
 * name in settings and on the dashboard, and refuse a blank name with a dialog. They also pick
 * German and poll the cloud until the robot reports it. The last takes a robot on older firmware
 * through the offered update until it is charging on the new version.
 */
using System.Linq;
using Android.App;
using Android.Widget;
using StandIn;
using TelsaRio.Common.Common;
using TelsaRio.Common.Common.Model;
using TelsaRio.Common.Functionallity;
using TelsaRio.Droid;
using TelsaRio.Droid.Controllers.LeftMenu;
using Xunit;
using static TelsaRio.Tests.Finger;

namespace TelsaRio.Tests
{
    [Collection("phone")]
    public class RobotSettingsTests
    {
        // In the test script settings@example.com owns Study (T6), and firmware@example.com owns
        // Porch (T7), which runs firmware 0.9.0 while the cloud offers 1.0.0.
        /// <summary>Opens robot settings from the dashboard's left menu once the robot's settings are known.</summary>
        private static void OpenSettings()
        {
            // The left menu is opened only once the scope reports that robot settings are
            // available.
            Assert.True(Phone.WaitFor(() => Phone.Top is DashboardMainActivity && RobotManager.Instance.Scope.IsRobotSettingsAvailable));
            Tap(Resource.Id.toolbar_image_menu);
            // The menu entry is looked up by resource name at run time through Phone.Id.
            Tap(Phone.Id("LeftMenu_RobotSettings"));
            Assert.True(Phone.WaitFor(() => Phone.Top is RobotSettingsActivity));
        }

        /// <summary>
        /// Returns null when the view is absent, so a wait using it simply keeps trying.
        /// </summary>
        private static string Shown(int id) => Find<TextView>(id)?.Text;

        /// <summary>
        /// Unlike the onboarding helper, this reads the dialog list on the caller's thread, without
        /// Phone.Run.
        /// </summary>
        private static AlertDialog Dialog() => Phone.Dialogs.OfType<AlertDialog>().LastOrDefault();

        [Fact]
        public void RenamedRobotShowsItsNewNameOnTheDashboard()
        {
            PickRobot("settings@example.com");
            OpenSettings();
            Tap(Resource.Id.btn_robot_settings_change_robot_name);
            Assert.True(Phone.WaitFor(() => Phone.Top is ChangeRobotNameActivity));
            Type(Resource.Id.tbRobotName, "Den");
            Tap(Resource.Id.btnDone);

            // The rename counts as done when the settings screen's sub-header shows the new name.
            Assert.True(Phone.WaitFor(() => Phone.Top is RobotSettingsActivity && Shown(Resource.Id.robot_settings_sub_header_change_person_name) == "Den"));
            Phone.Back();
            Assert.True(Phone.WaitFor(() => Phone.Top is DashboardMainActivity && Shown(Resource.Id.textRobotName) == "Den"));
        }

        [Fact]
        public void EmptyNameIsRefused()
        {
            PickRobot("settings@example.com");
            OpenSettings();
            Tap(Resource.Id.btn_robot_settings_change_robot_name);
            Assert.True(Phone.WaitFor(() => Phone.Top is ChangeRobotNameActivity));
            // Whitespace only, which counts as an empty name.
            Type(Resource.Id.tbRobotName, "  ");
            Tap(Resource.Id.btnDone);

            Assert.True(Phone.WaitFor(() => Dialog()?.Title == Language.Get("ChangeName_NotValid_Title")));
            // The refusal leaves the rename screen open behind the dialog.
            Assert.True(Phone.Run(() => Phone.Top is ChangeRobotNameActivity));
            Phone.Run(() => Dialog().Press(0));
        }

        [Fact]
        public void ChosenLanguageReachesTheRobotAndShowsInSettings()
        {
            PickRobot("settings@example.com");
            OpenSettings();
            Tap(Resource.Id.robot_settings_change_language);
            // Waits until the language list has items before searching it.
            Assert.True(Phone.WaitFor(() => Phone.Top is RobotLanguageActivity && Find<ListView>(Resource.Id.robotlanguage_list).Count > 0));
            Phone.Run(() =>
            {
                var list = Find<ListView>(Resource.Id.robotlanguage_list);
                var items = list.ItemViews();
                // German is found by its label, and its index is passed as both the position and
                // the id.
                var german = items.IndexOf(items.Single(item => item.FindViewById<TextView>(Resource.Id.robot_language_name).Text == "German"));
                list.PerformItemClick(items[german], german, german);
            });

            Assert.True(Phone.WaitFor(() => Phone.Top is RobotSettingsActivity && Shown(Resource.Id.robot_language_name) == "German"));
            // The screen shows the choice at once; the robot takes it a moment later.
            for (var tries = 0; tries < 50 && Phone.Run(Cloud.Account.GetRobots).Result.Single().Language != "DEU"; tries++)
            {
                // Up to 50 polls, 200 ms apart, give the account's only robot about 10 s to report
                // DEU before the final check.
                System.Threading.Thread.Sleep(200);
            }
            Assert.Equal("DEU", Phone.Run(Cloud.Account.GetRobots).Result.Single().Language);
        }

        [Fact]
        public void OfferedFirmwareOpensTheUpdatePageAndUpdateBringsTheRobotToIt()
        {
            PickRobot("firmware@example.com");
            // Picking this robot leads to the update page, which offers version 1.0.0.
            Assert.True(Phone.WaitFor(() => Phone.Top is FirmwareUpgradeActivity && Shown(Resource.Id.tvCompFirmwareVersion) == "1.0.0"));
            Tap(Resource.Id.btnUpdate);
            Assert.True(Phone.WaitFor(() => Dialog()?.Title == Language.Get("FirmwareUpdateQueuedTitle")));
            Phone.Run(() => Dialog().Press(0));

            // After the queued dialog is closed, the dashboard shows the robot in FWUpgrade
            // status.
            Assert.True(Phone.WaitFor(() => Phone.Top is DashboardMainActivity && RobotManager.Instance.Scope.Data.RobotStatus == RobotStatus.FWUpgrade));
            // The update counts as finished when the robot reports Charging; this wait allows 30
            // s.
            Assert.True(Phone.WaitFor(() => RobotManager.Instance.Scope.Data.RobotStatus == RobotStatus.Charging, 30000));
            OpenSettings();
            Assert.True(Phone.WaitFor(() => Shown(Resource.Id.robot_settings_sub_header_firmware_version) == "1.0.0"));
        }
    }
}
