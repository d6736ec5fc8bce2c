using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Views;
using Android.Support.V7.Widget;
using Android.Support.V7.Widget.Helper;
using Android.Widget;
using Bratazo.Common.InteractiveMaps;
using Newtonsoft.Json.Linq;
using StandIn;
using TelsaRio.Common;
using TelsaRio.Common.CleaningSessions;
using TelsaRio.Common.Common;
using TelsaRio.Common.Common.Model;
using TelsaRio.Common.Functionallity;
using TelsaRio.Common.InteractiveMaps;
using TelsaRio.Droid;
using Xunit;
using static TelsaRio.Tests.Finger;

namespace TelsaRio.Tests
{
    [Collection("phone")]
    public class ScheduleTests
    {
        /// <summary>
        /// In the test script schedule@example.com owns Loft (T15), a robot without maps,
        /// zones@example.com owns Larder (T16), which has maps, custom cleaning, power levels and
        /// power per zone, and nomaps@example.com owns Shed (T17), which can make maps but has
        /// none. Opens the dashboard of the account's one robot.
        /// </summary>
        private static void OpenDashboard(string email)
        {
            PickRobot(email);
            Assert.True(Phone.WaitFor(() => RobotManager.Instance.Scope.Data.WifiConnected && RobotManager.Instance.Scope.Data.Capabilities != null && Find<View>(Resource.Id.fabPlay)?.IsShown == true),
                Phone.Run(() => "local link " + RobotManager.Instance.Scope.Data.WifiConnected + ", capabilities " + (RobotManager.Instance.Scope.Data.Capabilities != null) + ", " + Phone.Top));
        }

        private static bool zonesMade;

        /// <summary>
        /// Opens Larder's dashboard; the first time lets it clean a little, so that it makes its
        /// map, and gives the map two clean zones, as the map editor saves them: Kitchen on the
        /// room's left half, then Bath on its right half. Waits until the app has them.
        /// </summary>
        private static GuiMap OpenLarder()
        {
            OpenDashboard("zones@example.com");
            if (!zonesMade)
            {
                Tap(Resource.Id.fabPlay);
                Assert.True(Phone.WaitFor(() => CleaningSessionsHandler.Instance.LiveCleaningSession?.AreaRaw() > 0.2));
                Tap(Resource.Id.fabHome);
                Assert.True(Phone.WaitFor(() => InteractiveMapsHandler.CurrentInstance().GuiMaps.Count == 1));
                var marked = Phone.Run(() => JObject.FromObject(InteractiveMapsHandler.CurrentInstance().GuiMaps.Single().Map).ToObject<InteractiveMap>());
                marked.Zones = new List<Zone> { Room("Kitchen", RoomCategory.Kitchen, 0), Room("Bath", RoomCategory.Bathroom, 1.5f) };
                Phone.Run(() => Cloud.UpdateInteractiveMap(RobotManager.Instance.Scope.RobotId, marked));
                zonesMade = true;
            }
            Assert.True(Phone.WaitFor(() => InteractiveMapsHandler.CurrentInstance().GuiMaps.SingleOrDefault()?.Zones.Count == 2 && DashBoardFacade.ShowCustomPlay()));
            return Phone.Run(() => InteractiveMapsHandler.CurrentInstance().GuiMaps.Single());
        }

        /// <summary>A clean zone 1.5 m wide across the room's depth, from x on.</summary>
        private static Zone Room(string name, RoomCategory category, float x)
        {
            return new Zone
            {
                Id = Guid.NewGuid().ToString(),
                Name = name,
                ZoneType = ZoneType.Clean,
                RoomCategory = category,
                Vertices = new List<MapPoint> { new MapPoint(x, 0), new MapPoint(x + 1.5f, 0), new MapPoint(x + 1.5f, 1.8f), new MapPoint(x, 1.8f) },
            };
        }

        private static string[] Rows(int id) => Phone.Run(() => Find<RecyclerView>(id).Holders.Select(h => h.ItemView.FindViewById<TextView>(Resource.Id.nameTextView).Text).ToArray());

        private static void Tick(int id, int row) => Phone.Run(() => Find<RecyclerView>(id).Holders[row].ItemView.FindViewById<CheckBox>(Resource.Id.checkBox).Checked = true);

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

        /// <summary>Back from the schedule's screens (the entry's and the week's), which are left only so.</summary>
        private static void BackToDashboard(int screens = 2)
        {
            for (int i = 0; i < screens; i++)
            {
                Phone.Back();
            }
            Assert.True(Phone.WaitFor(() => Phone.Top is DashboardMainActivity && Find<View>(Resource.Id.nextscheduleButton)?.IsShown == true));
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
            BackToDashboard();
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

        /// <summary>The view holder of the first row of a list of those zones.</summary>
        private static ScheduleAdapter.ItemViewHolder FirstRow(ScheduleAdapter adapter, params (string Name, bool Ticked, int Mode)[] zones)
        {
            foreach (var (name, ticked, mode) in zones)
            {
                adapter.Items.Add(new Zone { Id = name, Name = name });
                adapter.mSelectedItems.Add(ticked);
                adapter.mPowerModes.Add(mode);
            }
            var list = new RecyclerView(Phone.Top);
            list.SetAdapter(adapter);
            return (ScheduleAdapter.ItemViewHolder)list.Holders[0];
        }

        /// <summary>A tap on a zone's power image goes on from the level it shows, the robot's level at first.</summary>
        [Fact]
        public void PowerTapGoesOnFromTheShownLevel()
        {
            Phone.Run(() =>
            {
                var adapter = new ScheduleAdapter(null);
                var row = FirstRow(adapter, ("Hall", true, 2));
                row.btnPowerimg.PerformClick();
                Assert.Equal(RobotManager.Instance.Scope.Data.Capabilities?.PowerLevels != null ? 3 : 1, adapter.mPowerModes[0]);
            });
        }

        /// <summary>A row bound again takes one level a tap, and shows its own zone's tick where zones cannot be ticked.</summary>
        [Fact]
        public void RowBoundAgainTakesOneLevelATapAndShowsItsZonesTick()
        {
            Phone.Run(() =>
            {
                var adapter = new ScheduleAdapter(null);
                var row = FirstRow(adapter, ("Hall", true, 1), ("Den", false, 1));
                adapter.OnItemMove(0, 1);
                adapter.OnBindViewHolder(row, 0);
                Assert.Equal("Den", row.textView.Text);
                Assert.False(row.checkView.Checked);
                row.btnPowerimg.PerformClick();
                Assert.Equal(new[] { 2, 1 }, adapter.mPowerModes);
            });
        }

        /// <summary>
        /// A Thursday entry for the zone Bath is kept by the cloud with the map and the zone, and
        /// the schedule opened again shows it; Save waits for a ticked zone.
        /// </summary>
        [Fact]
        public void ZonesEntryIsStoredInTheCloudAndShowsAgain()
        {
            var map = OpenLarder();
            var bath = Phone.Run(() => map.Zones.Single(z => z.Name == "Bath").Id);
            Tap(Resource.Id.nextscheduleButton);
            Assert.True(Phone.WaitFor(() => Phone.Top is ScheduleActivity));
            Phone.Run(() => Row(3).FindViewById(Resource.Id.btnEditZone).PerformClick());
            Assert.True(Phone.WaitFor(() => Phone.Top is DetailScheduleActivity));
            Phone.Run(() =>
            {
                Find<RadioButton>(Resource.Id.zonesRadioButton).Checked = true;
                Find<RadioButton>(Resource.Id.zonesRadioButton).PerformClick();
            });
            Assert.Equal(new[] { "Kitchen", "Bath" }, Rows(Resource.Id.recyclerView));
            Assert.False(Find<Button>(Resource.Id.confirmButton).Enabled);
            Tick(Resource.Id.recyclerView, 1);
            Tap(Resource.Id.confirmButton);
            Assert.True(Phone.WaitFor(() => Phone.Top is ScheduleActivity));
            Assert.True(Until(() =>
            {
                var entry = Phone.Run(Cloud.Account.GetRobots).Result.Single().ScheduleV2?.Entries.Single(e => e.WeekDays[3]);
                return entry?.Enabled == true && entry.PersistentMapId == map.Id && entry.GoZoneIds.SequenceEqual(new[] { bath });
            }));

            BackToDashboard(1);
            Tap(Resource.Id.nextscheduleButton);
            Assert.True(Phone.WaitFor(() => Phone.Top is ScheduleActivity));
            Assert.Equal("Bath", Phone.Run(() => Row(3).FindViewById<TextView>(Resource.Id.taskZones).Text));
            Phone.Run(() => Row(3).FindViewById(Resource.Id.btnEditZone).PerformClick());
            Assert.True(Phone.WaitFor(() => Phone.Top is DetailScheduleActivity));
            Assert.True(Find<RadioButton>(Resource.Id.zonesRadioButton).Checked);
            Assert.Equal(new[] { "Bath", "Kitchen" }, Rows(Resource.Id.recyclerView));
            Assert.Equal(new[] { true, false }, Phone.Run(() => Find<RecyclerView>(Resource.Id.recyclerView).Holders.Select(h => h.ItemView.FindViewById<CheckBox>(Resource.Id.checkBox).Checked).ToArray()));
            BackToDashboard();
        }

        /// <summary>
        /// A custom clean of both zones, Bath dragged before Kitchen, starts the robot cleaning
        /// them in that order, and its session names the map and the zones; Start waits for a
        /// ticked zone.
        /// </summary>
        [Fact]
        public void CustomCleanOfTwoZonesStartsTheRobotCleaningThem()
        {
            var map = OpenLarder();
            Tap(Resource.Id.fabCustomPlay);
            Assert.True(Phone.WaitFor(() => Phone.Top is CustomPlayActivity));
            Assert.Equal(new[] { "Kitchen", "Bath" }, Rows(Resource.Id.scheduleChooseZonesRV));
            Assert.False(Find<Button>(Resource.Id.scheduleSaveScheduleZones).Enabled);
            Phone.Run(() => ItemTouchHelper.Drag(Find<RecyclerView>(Resource.Id.scheduleChooseZonesRV), 1, 0));
            Assert.Equal(new[] { "Bath", "Kitchen" }, Rows(Resource.Id.scheduleChooseZonesRV));
            Tick(Resource.Id.scheduleChooseZonesRV, 0);
            Tick(Resource.Id.scheduleChooseZonesRV, 1);
            Tap(Resource.Id.scheduleSaveScheduleZones);

            Assert.True(Phone.WaitFor(() => Phone.Top is DashboardMainActivity && Shown(Resource.Id.textCommandStatus) == "Cleaning"));
            Assert.True(Phone.WaitFor(() => CleaningSessionsHandler.Instance.LiveCleaningSession?.Zones != null));
            var session = Phone.Run(() => CleaningSessionsHandler.Instance.LiveCleaningSession);
            Assert.Equal(map.Id, session.PersistentMapId);
            Assert.Equal(new[] { "Bath", "Kitchen" }, session.Zones.Select(z => z.Name));
            Assert.Equal((int)CleaningSessionsHandler.ZoneCleaningStatus.Started, session.ZoneStatus[0].Status);
            Tap(Resource.Id.fabHome);
        }

        /// <summary>A custom clean opens on the first map when the robot's schedule has no entries.</summary>
        [Fact]
        public void CustomCleanOpensOnTheFirstMapWhenTheScheduleHasNoEntries()
        {
            OpenLarder();
            var schedule = Phone.Run(() => CleaningSchedule.Instance.RobotSchedule2);
            try
            {
                Phone.Run(() => CleaningSchedule.Instance.RobotSchedule2 = new ScheduleV2 { Entries = new List<ScheduleV2Entry>() });
                Tap(Resource.Id.fabCustomPlay);
                Assert.True(Phone.WaitFor(() => Phone.Top is CustomPlayActivity));
                Assert.Equal(new[] { "Kitchen", "Bath" }, Rows(Resource.Id.scheduleChooseZonesRV));
                Phone.Back();
            }
            finally
            {
                Phone.Run(() => CleaningSchedule.Instance.RobotSchedule2 = schedule);
            }
        }

        /// <summary>
        /// On a robot that has made no map yet, a new entry of the custom schedule (its seventh
        /// title tap) opens for the whole map.
        /// </summary>
        [Fact]
        public void NewEntryOpensForTheWholeMapWhenTheRobotHasNoMap()
        {
            OpenDashboard("nomaps@example.com");
            Tap(Resource.Id.nextscheduleButton);
            Assert.True(Phone.WaitFor(() => Phone.Top is ScheduleActivity));
            for (int i = 0; i < 7; i++)
            {
                Tap(Resource.Id.title);
            }
            Assert.True(Phone.WaitFor(() => Phone.Top is TelsaRio.Droid.Controllers.Scheduling.CustomScheduleActivity));
            Tap(Resource.Id.fab);
            Assert.True(Phone.WaitFor(() => Phone.Top is DetailScheduleActivity));
            Assert.True(Find<RadioButton>(Resource.Id.completeMapRadioButton).Checked);
            BackToDashboard(3);
        }

        /// <summary>
        /// On a robot without maps, a Monday whose map was deleted (which leaves its map id empty)
        /// is saved for the whole map.
        /// </summary>
        [Fact]
        public void EntryOfADeletedMapIsSavedForTheWholeMap()
        {
            OpenDashboard("nomaps@example.com");
            Phone.Run(() =>
            {
                var schedule = CleaningSchedule.Instance.RobotSchedule2.Clone();
                schedule.Entries[0].PersistentMapId = "";
                schedule.Entries[0].Enabled = false;
                CleaningSchedule.Instance.RobotSchedule2 = schedule;
            });
            Tap(Resource.Id.nextscheduleButton);
            Assert.True(Phone.WaitFor(() => Phone.Top is ScheduleActivity));
            Phone.Run(() => Row(0).FindViewById(Resource.Id.btnEditZone).PerformClick());
            Assert.True(Phone.WaitFor(() => Phone.Top is DetailScheduleActivity));
            Tap(Resource.Id.confirmButton);
            Assert.True(Phone.WaitFor(() => Phone.Top is ScheduleActivity));
            Assert.True(Until(() =>
            {
                var entry = Phone.Run(Cloud.Account.GetRobots).Result.Single().ScheduleV2?.Entries.Single(e => e.WeekDays[0]);
                return entry?.Enabled == true && entry.PersistentMapId == null;
            }));
            BackToDashboard(1);
        }
    }
}
