using System;
using System.Linq;
using Android.App;
using Android.Views;
using Android.Widget;
using Bratazo.Common.InteractiveMaps;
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
    public class ScheduleTests
    {
        /// <summary>
        /// In the test script schedule@example.com owns Loft (T15), a robot without maps, and
        /// zones@example.com owns Pantry (T16), which has maps, custom cleaning, power levels and
        /// power per zone. Opens the dashboard of the account's one robot.
        /// </summary>
        private static void OpenDashboard(string email)
        {
            PickRobot(email);
            Assert.True(Phone.WaitFor(() => RobotManager.Instance.Scope.Data.WifiConnected && RobotManager.Instance.Scope.Data.Capabilities != null && Find<View>(Resource.Id.fabPlay)?.IsShown == true));
        }

        /// <summary>Asks again, off the UI thread, until the condition holds or 10 s have passed.</summary>
        private static bool Until(Func<bool> condition)
        {
            var until = DateTime.UtcNow.AddSeconds(10);
            while (!condition())
            {
                if (DateTime.UtcNow > until)
                {
                    return false;
                }
                System.Threading.Thread.Sleep(200);
            }
            return true;
        }

        private static string Shown(int id) => Find<TextView>(id)?.Text;

        /// <summary>The week's row of that day (Monday 0) on the schedule screen.</summary>
        private static View Row(int day) => Phone.Run(() => Find<LinearLayout>(Resource.Id.table).GetChildAt(day));

        [Fact]
        public void WeeklyEntryOnRobotWithoutMapsReachesTheRobotAndIsTheNextClean()
        {
            OpenDashboard("schedule@example.com");
            Assert.Equal("No cleaning scheduled", Shown(Resource.Id.textNextClean));
            Tap(Resource.Id.nextscheduleButton);
            Assert.True(Phone.WaitFor(() => Phone.Top is ScheduleActivity));

            var tomorrow = (DateTime.Now.DayOfWeek.ToInt() + 1) % 7;
            Phone.Run(() => Row(tomorrow).FindViewById<CheckBox>(Resource.Id.checkboxOn).Checked = true);
            Phone.Run(() => Row(tomorrow).FindViewById(Resource.Id.taskDate).PerformClick());
            Phone.Run(() => Phone.Dialogs.OfType<TimePickerDialog>().Last().Pick(9, 5));
            Assert.True(Phone.WaitFor(() => Row(tomorrow).FindViewById<TextView>(Resource.Id.taskDate).Text == "09:05"));
            Phone.Back();

            var nine = Phone.Run(() => PlatformSpecific.Instance.TimeToString(DateTime.Today.AddHours(9).AddMinutes(5)));
            Assert.True(Phone.WaitFor(() => Shown(Resource.Id.textNextClean) == "Next cleaning Tomorrow " + nine));
            Assert.True(Until(() =>
            {
                var day = Phone.Run(Cloud.Account.GetRobots).Result.Single().Schedule.Days[tomorrow];
                return day.Enabled && day.Hour == 9 && day.Minute == 5;
            }));
        }
        /// <summary>
        /// A whole-map entry saved in eco mode on a robot with power levels is kept as PowerLevel
        /// Low, and the entry opened again shows eco mode, not another.
        /// </summary>
        [Fact]
        public void SavedPowerModeShowsAgainWhenTheEntryOpens()
        {
            OpenDashboard("zones@example.com");
            Tap(Resource.Id.nextscheduleButton);
            Assert.True(Phone.WaitFor(() => Phone.Top is ScheduleActivity));
            Phone.Run(() => Row(2).FindViewById(Resource.Id.btnEditZone).PerformClick());
            Assert.True(Phone.WaitFor(() => Phone.Top is DetailScheduleActivity));
            Assert.True(Find<RadioButton>(Resource.Id.completeMapRadioButton).Checked);
            Phone.Run(() => Find<RadioButton>(Resource.Id.ecoModeRadioButton).Checked = true);
            Tap(Resource.Id.confirmButton);
            Assert.True(Phone.WaitFor(() => Phone.Top is ScheduleActivity));
            Assert.True(Until(() => Phone.Run(Cloud.Account.GetRobots).Result.Single().ScheduleV2?.Entries.Single(e => e.WeekDays[2]).PowerModes?.SequenceEqual(new[] { (int)PowerLevel.Low }) == true));

            Phone.Run(() => Row(2).FindViewById(Resource.Id.btnEditZone).PerformClick());
            Assert.True(Phone.WaitFor(() => Phone.Top is DetailScheduleActivity));
            Assert.True(Find<RadioButton>(Resource.Id.ecoModeRadioButton).Checked);
            Assert.False(Find<RadioButton>(Resource.Id.normalModeRadioButton).Checked);
            Phone.Back();
        }
        /// <summary>A zone dragged to another place, or swiped away, takes its tick and power mode along.</summary>
        [Fact]
        public void DraggedOrDismissedZoneTakesItsTickAndPowerModeAlong()
        {
            Phone.Run(() =>
            {
                var adapter = new ScheduleAdapter(null);
                foreach (var (name, ticked, mode) in new[] { ("Hall", true, 1), ("Den", false, 2), ("Bath", true, 3) })
                {
                    adapter.Items.Add(new Zone { Id = name, Name = name });
                    adapter.mSelectedItems.Add(ticked);
                    adapter.mPowerModes.Add(mode);
                }
                adapter.OnItemMove(0, 2);
                Assert.Equal(new[] { "Den", "Bath", "Hall" }, adapter.Items.Select(z => z.Name));
                Assert.Equal(new[] { false, true, true }, adapter.mSelectedItems);
                Assert.Equal(new[] { 2, 3, 1 }, adapter.mPowerModes);
                adapter.OnItemDismiss(1);
                Assert.Equal(new[] { "Den", "Hall" }, adapter.Items.Select(z => z.Name));
                Assert.Equal(new[] { 2, 1 }, adapter.mPowerModes);
            });
        }
    }
}
