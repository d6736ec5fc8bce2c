using System;
using System.IO;
using System.Linq;
using Android.Views;
using Android.Widget;
using StandIn;
using TelsaRio.Common.Common.Model;
using TelsaRio.Common.Functionallity;
using TelsaRio.Droid;
using Xunit;

namespace TelsaRio.Tests
{
    /// <summary>
    /// One phone per test run: the app is started once, as the example starts it, with robot
    /// discovery pointed at this machine as the test script's loopback has it.
    /// </summary>
    public sealed class PhoneFixture
    {
        public PhoneFixture()
        {
            var data = Path.Combine(Path.GetTempPath(), "telsario-tests-" + Guid.NewGuid());
            Directory.CreateDirectory(Path.Combine(data, "shared_prefs"));
            File.WriteAllText(Path.Combine(data, "shared_prefs", "threedvision.json"), "{\"broadcastaddress\":\"127.0.0.1\",\"robotapaddress\":\"127.0.0.1\"}");
            Phone.Start(typeof(StartActivity).Assembly, data);
        }
    }

    [CollectionDefinition("phone")]
    public class PhoneCollection : ICollectionFixture<PhoneFixture>
    {
    }

    /// <summary>What a finger does on the phone, as the example does it.</summary>
    public static class Finger
    {
        public static T Find<T>(int id) where T : View
        {
            return Phone.Run(() => Phone.Top?.FindViewById<T>(id));
        }

        public static void Type(int id, string text)
        {
            Phone.Run(() => Phone.Top.FindViewById<TextView>(id).Text = text);
        }

        public static void Tap(int id)
        {
            Phone.Run(() =>
            {
                var view = Phone.Top.FindViewById(id);
                Assert.True(view.IsShown && view.Enabled, Phone.IdName(id) + " cannot be touched");
                view.PerformClick();
            });
        }

        /// <summary>Logs out and opens the app again, which shows the sign-in form.</summary>
        public static void OpenSignIn()
        {
            Phone.Run(SharedDataManager.LogoutAsync).Wait();
            Phone.Launch();
            Assert.True(Phone.WaitFor(() => Phone.Top is CreateSignInActivity && Phone.Activities.Count == 1));
            Tap(Resource.Id.textViewRegisterToSingIn);
            Assert.NotNull(Find<Button>(Resource.Id.btnSignin));
        }

        /// <summary>
        /// Signs in as the robot's owner (making the account the first time), opens the app and
        /// picks the robot on the robot list: the one of that name, or the account's only one.
        /// </summary>
        public static void PickRobot(string email, string name = null)
        {
            Phone.Run(SharedDataManager.LogoutAsync).Wait();
            // The calls the screens shown still had under way end first, so that none of their
            // refusals signs out the account signed in next.
            Phone.WaitQuiet();
            try
            {
                Phone.Run(() => Cloud.NewAccount(email, "secret123", false, "en", "en-GB", true)).Wait();
            }
            catch (AggregateException e) when (e.InnerException is Cloud.ResponseException)
            {
                Phone.Run(() => Cloud.Login(email, "secret123")).Wait();
            }
            Phone.Launch();
            Assert.True(Phone.WaitFor(() => name == null ? Robots().Length == 1 : Robots().Any(b => b.Text == name)));
            Phone.Run(() => Robots().Single(b => name == null || b.Text == name).PerformClick());
        }

        /// <summary>The left menu's app settings, from the menu button of the dashboard shown.</summary>
        public static void OpenAppSettings(int menuButton)
        {
            Assert.True(Phone.WaitFor(() => Find<Android.Views.View>(menuButton)?.IsShown == true));
            Tap(menuButton);
            Tap(Resource.String.LeftMenu_AppSettings);
            Assert.True(Phone.WaitFor(() => Phone.Top is AppSettingsActivity));
        }

        /// <summary>The robot list's buttons, while it shows.</summary>
        public static Button[] Robots()
        {
            var list = Phone.Top?.FindViewById<LinearLayout>(Resource.Id.robotsLayout);
            return list == null || !list.IsShown ? new Button[0] : Enumerable.Range(0, list.ChildCount).Select(i => list.GetChildAt(i)).OfType<Button>().ToArray();
        }

        public static string NewEmail()
        {
            return "user-" + Guid.NewGuid().ToString("N").Substring(0, 8) + "@example.com";
        }
    }
}
