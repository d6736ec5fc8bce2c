using System.Linq;
using System.Reflection;
using Android.App;
using Android.Support.Design.Widget;
using Android.Views;
using Android.Widget;
using Bratazo.Common.InteractiveMaps;
using StandIn;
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
    /// <summary>
    /// xUnit runs tests of one collection one after another, never in parallel, so these tests
    /// never share the phone at the same time.
    /// </summary>
    [Collection("phone")]
    public class MapsTests
    {
        /// <summary>
        /// Static because xUnit makes a new instance of the class for each test. Whichever test
        /// runs first does the one-time steps, because the test order is not fixed.
        /// </summary>
        private static bool cleaned, listSeen;

        /// <summary>
        /// Pantry (T14) belongs to maps@example.com in the test script and has the InteractiveMap
        /// capability. Signs in, picks it, the first time lets it clean a little so that it makes
        /// its map, and opens Maps and zones from the left menu; the help opens by itself only
        /// on the first visit.
        /// </summary>
        private static GuiMap OpenMapList()
        {
            PickRobot("maps@example.com");
            Assert.True(Phone.WaitFor(() => RobotManager.Instance.Scope.Data.WifiConnected && Find<View>(Resource.Id.fabPlay)?.IsShown == true));
            if (!cleaned)
            {
                Tap(Resource.Id.fabPlay);
                // The clean must cover some area before it is sent home, or no map comes of it.
                Assert.True(Phone.WaitFor(() => CleaningSessionsHandler.Instance.LiveCleaningSession?.AreaRaw() > 0.2));
                Tap(Resource.Id.fabHome);
                cleaned = true;
            }
            // Waits for exactly one map before opening the menu, since the list and OpenMap expect
            // a single item.
            Assert.True(Phone.WaitFor(() => InteractiveMapsHandler.CurrentInstance().GuiMaps.Count == 1));
            Tap(Resource.Id.toolbar_image_menu);
            Tap(Phone.Id("InteractiveMap_TITLE"));
            Phone.WaitQuiet();
            // The flag is set only after the help was checked and closed, so if an assert here
            // fails, the next test checks the help again.
            if (!listSeen)
            {
                Assert.True(Phone.WaitFor(() => Phone.Top is HelpActivity));
                Assert.Equal("Your robot's maps", Find<TextView>(Resource.Id.helptitle).Text);
                Tap(Resource.Id.btnBack);
                listSeen = true;
            }
            Assert.True(Phone.WaitFor(() => Phone.Top is IMListActivity));
            // Single also asserts that the robot has exactly one map.
            return Phone.Run(() => InteractiveMapsHandler.CurrentInstance().GuiMaps.Single());
        }

        /// <summary>
        /// Taps the list's map and, as a user looks at it first, waits until the maps the app asks
        /// for on opening it are in; its zone list shows.
        /// </summary>
        private static ExpandableListView OpenMap()
        {
            // Single fails unless the list shows exactly one map.
            Phone.Run(() => Find<ListView>(Resource.Id.listView).ItemViews().Single().PerformClick());
            Assert.True(Phone.WaitFor(() => Phone.Top is InteractiveMapsActivity));
            Phone.WaitQuiet();
            return Find<ExpandableListView>(Resource.Id.exp_list);
        }

        /// <summary>Adds a zone with the add button, closing the hint the first zone of a map shows.</summary>
        private static void Add()
        {
            Tap(Resource.Id.buttonadd);
            // SingleOrDefault lets this pass when no hint shows, as for a map's later zones;
            // otherwise its first button is pressed.
            Phone.Run(() => Phone.Dialogs.OfType<AlertDialog>().SingleOrDefault()?.Press(0));
        }

        /// <summary>
        /// Throws unless exactly one alert dialog is open.
        /// </summary>
        private static string Alert() => Phone.Run(() => Phone.Dialogs.OfType<AlertDialog>().Single().Message);

        /// <summary>The map as the cloud has it once the app's calls are done.</summary>
        private static InteractiveMapDetailed Saved(GuiMap map)
        {
            Phone.WaitQuiet();
            // Blocks on the cloud call, so the result reflects the cloud's copy rather than the
            // app's model.
            return Phone.Run(() => Cloud.GetInteractiveMap(RobotManager.Instance.Scope.RobotId, map.Id)).Result;
        }

        [Fact]
        public void CleanMakesAMapWhoseZonesAreSavedAndStayDeleted()
        {
            var map = OpenMapList();
            Assert.Equal(Phone.Run(() => map.DisplayName), Phone.Run(() => Find<ListView>(Resource.Id.listView).ItemViews().Single().FindViewById<TextView>(Resource.Id.title).Text));
            var zones = OpenMap();
            Add();
            Tap(Resource.Id.editTextCategory);
            // Picks position 2 of the category list; the assert below expects it to give Hall.
            Phone.Run(() => ((AlertDialog)Phone.Dialogs.Single()).View.FindViewById<ListView>(Resource.Id.mainList).PerformItemClick(null, 2, 2));
            Tap(Resource.Id.createZone);
            Assert.Equal("Hall", Phone.Run(() => zones.ItemViews().Single().FindViewById<TextView>(Resource.Id.headerTitle).Text));
            Phone.Back();
            Assert.True(Phone.WaitFor(() => Phone.Top is IMListActivity));

            // The cloud's zone must match the app's zone in name, category, type and every vertex,
            // in order.
            var zone = Saved(map).Zones.Single();
            Assert.Equal(("Hall", RoomCategory.Hall, ZoneType.Clean), (zone.Name, zone.RoomCategory, zone.ZoneType));
            Assert.Equal(Phone.Run(() => map.Zones.Single().Vertices.Select(v => (v.X, v.Y)).ToList()), zone.Vertices.Select(v => (v.X, v.Y)).ToList());
            zones = OpenMap();
            // After reopening, the app's zone must carry the id the cloud gave it.
            Assert.Equal(zone.Id, Phone.Run(() => map.GuiZones.Single().Id));
            Phone.Run(() => zones.ItemViews().Single().PerformClick());
            Tap(Resource.Id.removenZoneProp);
            Phone.Run(() => Phone.Dialogs.OfType<AlertDialog>().Single().Press(0));
            Phone.Back();
            Assert.True(Phone.WaitFor(() => Phone.Top is IMListActivity));

            // Both the cloud and a freshly opened map must show no zones, so the deleted zone did
            // not come back.
            Assert.Empty(Saved(map).Zones);
            zones = OpenMap();
            Assert.Equal(0, Phone.Run(() => zones.Count));
        }

        /// <summary>How many handlers a change of the current robot's maps calls.</summary>
        private static int MapListeners() => Phone.Run(() => ((System.Delegate)typeof(InteractiveMapsHandler)
            .GetField("PropertyChanged", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(InteractiveMapsHandler.CurrentInstance()))?.GetInvocationList().Length ?? 0);

        [Fact]
        public void MapListListensToTheMapsOnceWhileItShows()
        {
            OpenMapList();
            var shown = MapListeners();
            OpenMap();
            Phone.Back();
            Assert.True(Phone.WaitFor(() => Phone.Top is IMListActivity));
            // Opening a map and coming back must not add a second handler; leaving the list must
            // remove its one.
            Assert.Equal(shown, MapListeners());
            Phone.Back();
            Assert.True(Phone.WaitFor(() => Phone.Top is DashboardMainActivity));
            Assert.Equal(shown - 1, MapListeners());
        }

        [Fact]
        public void CreateNeedsARoomForACleanZoneAndANameForAnAvoidZone()
        {
            var map = OpenMapList();
            var count = Phone.Run(() => map.Zones.Count);
            OpenMap();
            Add();
            Tap(Resource.Id.createZone);
            // A clean zone without a category is refused with this warning. Selecting tab 1 then
            // switches to an avoid zone, which is refused without a name.
            Assert.Equal(Phone.Run(() => Language.Get("Zones_NoCategory_Warning")), Alert());
            Phone.Run(() => Phone.Dialogs.OfType<AlertDialog>().Single().Press(0));
            Phone.Run(() => Find<TabLayout>(Resource.Id.tabs).GetTabAt(1).Select());
            Tap(Resource.Id.createZone);
            Assert.Equal(Phone.Run(() => Language.Get("Zones_NoAvoidZoneName_Warning")), Alert());
            Phone.Run(() => Phone.Dialogs.OfType<AlertDialog>().Single().Press(0));
            Assert.True(Find<View>(Resource.Id.zonesform).IsShown);

            Phone.Back();
            Assert.False(Find<View>(Resource.Id.zonesform).IsShown);
            // Back closes the form without creating a zone.
            Assert.Equal(count, Phone.Run(() => map.Zones.Count));
        }
    }
}
