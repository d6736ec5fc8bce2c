/*
 * Checks push notifications on the shared phone. SignInWithToken creates a fresh account and hands
 * the app a unique token. The tests then wait until the app has sent that token to the cloud and
 * received the push categories. They open the push settings through the app settings and read the
 * category rows. One test switches a category off and proves the cloud kept it by dropping the
 * local copy and fetching it again. Another delivers a push, checks the notification it posts and
 * taps it.
 */
using System.Collections.Generic;
using System.Linq;
using Android.Support.V7.Widget;
using Android.Widget;
using StandIn;
using TelsaRio.Common.Common.Model;
using TelsaRio.Common.Functionallity;
using TelsaRio.Droid;
using Xunit;
using static TelsaRio.Tests.Finger;

namespace TelsaRio.Tests
{
    [Collection("phone")]
    public class PushTests
    {
        /// <summary>A new account signed in, with a new push token given to the app.</summary>
        private static string SignInWithToken()
        {
            // Building the token from a fresh email makes it unique, so one test's token cannot
            // satisfy another test's wait.
            var token = "token-" + NewEmail();
            Phone.Run(SharedDataManager.LogoutAsync).Wait();
            Phone.Run(() => Cloud.NewAccount(NewEmail(), "secret123", false, "en", "en-GB", true)).Wait();
            Phone.Launch();
            // The token is handed over after launch, as a token refreshed while the app runs.
            Phone.Run(() => Phone.RefreshPushToken(token));
            return token;
        }

        private static void OpenPushSettings()
        {
            // robotmenu is the menu button on the robot list that a new account sees.
            OpenAppSettings(Resource.Id.robotmenu);
            Tap(Resource.Id.notification_wrapper);
            Assert.True(Phone.WaitFor(() => Phone.Top is PushSettingsActivity));
        }

        /// <summary>The category rows the push settings show: name and switch.</summary>
        private static List<(string Name, SwitchCompat Switch)> Rows()
        {
            return Phone.Run(() =>
            {
                var list = Phone.Top.FindViewById<LinearLayout>(Resource.Id.parentLinearLayout);
                // Only children holding a pushCategory label count as rows; every other child of
                // the layout is skipped.
                return Enumerable.Range(0, list.ChildCount).Select(list.GetChildAt)
                    .Where(row => row.FindViewById(Resource.Id.pushCategory) != null)
                    .Select(row => (row.FindViewById<TextView>(Resource.Id.pushCategory).Text, row.FindViewById<SwitchCompat>(Resource.Id.swtPushValue)))
                    .ToList();
            });
        }

        [Fact]
        public void TokenReachesTheCloudAndPushSettingsShowItsCategories()
        {
            var token = SignInWithToken();
            // Both the token and the categories have to be known before the settings screen can
            // list them.
            Assert.True(Phone.WaitFor(() => SharedDataManager.Instance.Data.NotificationTokenCloud == token && SharedDataManager.Instance.Data.PushNotificationCategories != null));

            OpenPushSettings();
            Assert.Equal(new[] { "Offers", "Robot" }, Rows().Select(r => r.Name));
            // Every category starts switched on for a new account.
            Assert.All(Rows(), r => Assert.True(Phone.Run(() => r.Switch.Checked)));
        }

        [Fact]
        public void ToggledCategoryIsStoredInTheCloud()
        {
            var token = SignInWithToken();
            Assert.True(Phone.WaitFor(() => SharedDataManager.Instance.Data.PushNotificationCategories != null));
            OpenPushSettings();
            // Switches the first row, Offers, off.
            Phone.Run(() => Rows()[0].Switch.Toggle());
            // The wait ends when the categories no longer report local changes, that is, once the
            // toggle has been sent.
            Assert.True(Phone.WaitFor(() => SharedDataManager.Instance.Data.PushNotificationCategories?.LocalChanges == false));

            // What the phone kept is dropped: the categories come again from the cloud.
            Phone.Run(() => SharedDataManager.Instance.Data.PushNotificationCategories = null);
            // Refreshing with the same token makes the app fetch the categories again.
            Phone.Run(() => Phone.RefreshPushToken(token));
            Assert.True(Phone.WaitFor(() => SharedDataManager.Instance.Data.PushNotificationCategories != null));
            // Going back and opening the screen again rebuilds its rows from the categories just
            // fetched.
            Phone.Back();
            Tap(Resource.Id.notification_wrapper);
            Assert.True(Phone.WaitFor(() => Phone.Top is PushSettingsActivity));
            // Offers now comes back off from the cloud, and Robot is still on.
            Assert.Equal(new[] { false, true }, Rows().Select(r => Phone.Run(() => r.Switch.Checked)));
        }

        [Fact]
        public void PushPostsANotificationWhoseTapOpensTheApp()
        {
            SignInWithToken();
            Phone.Run(() => Phone.ReceivePush(new Dictionary<string, string> { { "title", "Bin full" }, { "body", "Empty the dust bin" } }));
            // Exactly one notification must be posted, with its title and text taken from the push
            // data.
            Assert.Equal("Bin full / Empty the dust bin", Phone.Run(() => Phone.Notifications.Select(n => n.Title + " / " + n.Text).Single()));

            Phone.TapNotification(0);
            // The tap opens the dashboard and the notification is removed.
            Assert.True(Phone.WaitFor(() => Phone.Top is DashboardMainActivity && Phone.Notifications.Count == 0));
        }
    }
}
