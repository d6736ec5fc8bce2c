using System;
using System.Collections.Generic;
using System.Linq;
using Android.Views;
using Bratazo.Common.CleaningSessions;
using Android.Widget;
using StandIn;
using TelsaRio.Common.CleanedAreas;
using TelsaRio.Common.CleaningSessions;
using TelsaRio.Common.Common.Model;
using TelsaRio.Common.Functionallity;
using TelsaRio.Droid;
using Xunit;
using static TelsaRio.Tests.Finger;

namespace TelsaRio.Tests
{
    [Collection("phone")]
    public class SessionsTests
    {
        private static string Shown(int id) => Find<TextView>(id)?.Text;

        /// <summary>
        /// Robot Office (T12) belongs to history@example.com in the test script and cleans only
        /// here. Before its first clean the history taps are ignored; a clean shows live on the
        /// dashboard with its map, and once it ended it is the last cleaning, counts in the
        /// month's total and is in the history with its date, area and map.
        /// </summary>
        [Fact]
        public void EndedCleanIsLastCleaningMonthTotalAndHistory()
        {
            PickRobot("history@example.com");
            Assert.True(Phone.WaitFor(() => RobotManager.Instance.Scope.Data.WifiConnected && Find<View>(Resource.Id.fabPlay)?.IsShown == true));

            Tap(Resource.Id.ic_mapsactivity);
            Tap(Resource.Id.showMonthTootalCleaning);
            Phone.WaitIdle();
            Assert.IsType<DashboardMainActivity>(Phone.Top);

            Tap(Resource.Id.fabPlay);
            Assert.True(Phone.WaitFor(() => Shown(Resource.Id.textCleaningArea).StartsWith("Cleaning started ")
                && CleaningSessionsHandler.Instance.LiveCleaningSession?.AreaRaw() > 0.2 && Find<ImageView>(Resource.Id.image_map).ImageBitmap?.Width > 0));
            Tap(Resource.Id.fabHome);
            Assert.True(Phone.WaitFor(() => Shown(Resource.Id.textCleaningArea).StartsWith("Last cleaning today, ") && CleanedAreasHandler.Instance.CleanedAreas.Count == 1));
            var area = Phone.Run(() => CleanedAreasHandler.Instance.CleanedAreas[0].LocalizedAreaAndUnitText());
            Assert.True(Phone.Run(() => CleanedAreasHandler.Instance.CleanedAreas[0].CleanedArea) > 0);
            Assert.EndsWith(area, Shown(Resource.Id.textCleaningArea));
            Assert.True(Phone.WaitFor(() => Shown(Resource.Id.textTotalCleaningArea).Contains(": " + area + " ")));

            Tap(Resource.Id.ic_mapsactivity);
            Assert.True(Phone.WaitFor(() => Phone.Top is HistorySelectionActivity));
            Assert.Equal(area, Shown(Resource.Id.textSubHeader));
            Tap(Resource.Id.linearlayout);
            Assert.True(Phone.WaitFor(() => Phone.Top is HistoryActivity));
            var list = Find<ExpandableListView>(Resource.Id.main_container);
            var when = Phone.Run(() => CleanedAreasHandler.Instance.CleanedAreas[0].LocalizedDateAndTimeText());
            Phone.Run(() => Assert.Equal(new[] { when, area }, new[] { Resource.Id.datetimeview, Resource.Id.areaview3 }.Select(id => list.ItemViews().Single().FindViewById<TextView>(id).Text)));

            Phone.Run(() => list.PerformItemClick(list.ItemViews()[0], 0, 0));
            Assert.True(Phone.WaitFor(() => list.Count == 2 && list.ItemViews()[1].FindViewById<ImageView>(Resource.Id.imageMap).ImageBitmap?.Width > 0));
            Phone.Run(() => list.PerformItemClick(list.ItemViews()[0], 0, 0));
            Assert.Equal(1, Phone.Run(() => list.Count));
        }

        /// <summary>
        /// A batch, newest first, in which a new clean with a map is deleted again: the clean is
        /// dropped and its map is not fetched.
        /// </summary>
        [Fact]
        public void CleanDeletedInTheBatchThatAddsItIsDropped()
        {
            PickRobot("history@example.com");
            Assert.True(Phone.WaitFor(() => RobotManager.Instance.Scope.Data.WifiConnected && Find<View>(Resource.Id.fabPlay)?.IsShown == true));

            var now = DateTime.UtcNow;
            Phone.Run(() => RobotManager.Instance.OnSubscriptionUpdate(new MapsSessionUpdateModel
            {
                Timestamp = now,
                Sessions = new List<CleaningSession>
                {
                    new CleaningSession("si_gone", CleaningSessionAction.Delete, now),
                    new CleaningSession("si_gone", CleaningSessionAction.Update, now) { MapImageUrl = "T12_99_1" },
                },
            }));

            Assert.DoesNotContain("si_gone", Phone.Run(() => CleaningSessionsHandler.Instance.CleaningSessions.Select(s => s.Id).ToList()));
            Assert.Null(Phone.Run(() => CleaningSessionsHandler.Instance.GetImage("si_gone")));
        }
    }
}
