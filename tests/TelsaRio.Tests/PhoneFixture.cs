using System;
using System.IO;
using System.Linq;
using Android.Views;
using Android.Widget;
using StandIn;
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

        public static string NewEmail()
        {
            return "user-" + Guid.NewGuid().ToString("N").Substring(0, 8) + "@example.com";
        }
    }
}
