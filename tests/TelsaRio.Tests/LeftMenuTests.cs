/*
 * Drives the app's left menu on the shared phone, starting from a brand-new account each time.
 * OpenLeftMenu logs out, signs up a fresh account, relaunches the app, waits for the robot list's
 * menu button and taps it. The contact-centre test then taps a shown phone number and reads the
 * dial intent the app sent outside itself. The message test opens a custom message the way the
 * schedule opens it and checks that dismissing it returns to a lone dashboard. The video test
 * checks that leaving the maintenance video adds no crash.
 */
using System.Linq;
using Android.Content;
using Android.Widget;
using StandIn;
using TelsaRio.Common.Common.Model;
using TelsaRio.Common.Functionallity;
using TelsaRio.Common.Services.Delta.Messages;
using TelsaRio.Droid;
using TelsaRio.Droid.Controllers.LeftMenu;
using Xunit;
using static TelsaRio.Tests.Finger;

namespace TelsaRio.Tests
{
    /// <summary>
    /// Tests in the "phone" collection do not run in parallel, so only one class at a time drives
    /// the single app.
    /// </summary>
    [Collection("phone")]
    public class LeftMenuTests
    {
        /// <summary>A new account's robot list with the left menu open.</summary>
        private static void OpenLeftMenu()
        {
            // Logging out first makes the account created next the one signed in, whatever an
            // earlier test left behind.
            Phone.Run(SharedDataManager.LogoutAsync).Wait();
            Phone.Run(() => Cloud.NewAccount(NewEmail(), "secret123", false, "en", "en-GB", true)).Wait();
            Phone.Launch();
            // Tap asserts that its view is shown, so the wait for the menu button has to come
            // before the tap.
            Assert.True(Phone.WaitFor(() => Find<Android.Views.View>(Resource.Id.robotmenu) != null));
            Tap(Resource.Id.robotmenu);
        }

        [Theory]
        [InlineData("+49 555 0104", "tel:+49 555 0104")]
        [InlineData("+352 555 0111", "tel:+352 555 0111")]
        [InlineData("+56 555 0133 (desde celulares)", "tel:+56 555 0133")]
        public void ContactNumberTapLeavesTheAppToDialIt(string shown, string number)
        {
            OpenLeftMenu();
            Tap(Resource.String.LeftMenu_online);
            Tap(Resource.String.LeftMenu_Contactcenter);
            Assert.True(Phone.WaitFor(() => Phone.Top is ContactcenterActivity));

            var dialled = Phone.Run(() =>
            {
                var list = Phone.Top.FindViewById<LinearLayout>(Resource.Id.ccIncludeLayout);
                // Only TextView children are searched; First throws, failing the test, if no row
                // shows exactly that text.
                Enumerable.Range(0, list.ChildCount).Select(list.GetChildAt).OfType<TextView>().First(t => t.Text == shown).PerformClick();
                // The last intent the phone recorded as leaving the app is taken to be the dial
                // request.
                return Phone.OutsideIntents.Last().ToString();
            });
            Assert.Equal("android.intent.action.DIAL " + number, dialled);
        }

        /// <summary>A message screen opened as the schedule opens it, for a message that names no image.</summary>
        [Fact]
        public void MessageWithoutImageIsDismissedToTheDashboard()
        {
            OpenLeftMenu();
            var message = new SunsetMessage { Title = "Schedule", Body = "Not on this robot", DismissButtonText = "Not now" };
            Phone.Run(() =>
            {
                // The message goes into shared state before the activity starts with the
                // useCustomMessage flag.
                SharedState.CustomMessage = message;
                var intent = new Intent(Phone.Top, typeof(MessageActivity));
                intent.PutExtra("useCustomMessage", true);
                Phone.Top.StartActivity(intent);
            });
            Assert.True(Phone.WaitFor(() => Find<TextView>(Resource.Id.message_title)?.Text == "Schedule"));

            Tap(Resource.Id.message_dismiss_button);
            Assert.True(Phone.WaitFor(() => Phone.Top is DashboardMainActivity && Phone.Activities.Count == 1));
            // Dismissing the message also clears its Show flag.
            Assert.False(message.Show);
        }

        [Fact]
        public void MaintenanceVideoOpensAndCloses()
        {
            OpenLeftMenu();
            Tap(Resource.String.LeftMenu_LearnRobot);
            Tap(Resource.String.LeftMenu_Maintenance);
            Assert.True(Phone.WaitFor(() => Phone.Top is VideoviewerActivity));
            // The crash count is taken once the video shows, so the later comparison counts only
            // crashes caused by going back.
            var crashes = Phone.Crashes.Count;

            Phone.Back();
            Assert.True(Phone.WaitFor(() => Phone.Top is DashboardMainActivity && Phone.Activities.Count == 1));
            Assert.Equal(crashes, Phone.Crashes.Count);
        }
    }
}
