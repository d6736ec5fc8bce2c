/*
 * Drives the app's account screens from the outside and checks what each shows: password reset,
 * password change, the developer network test, moving to another cloud, and the licence text.
 * Accounts are made through Cloud.NewAccount, mostly with a fresh address from NewEmail, so tests
 * do not share state. Alerts are read from Phone.Dialogs and answered through PressOk. The two
 * developer tests set app-wide state, so each restores it in a finally block even when an
 * assertion fails.
 */
using System;
using System.Linq;
using Android.App;
using Android.Widget;
using StandIn;
using TelsaRio.Common.Common;
using TelsaRio.Common.Common.Model;
using TelsaRio.Common.Functionallity;
using TelsaRio.Common.Services;
using TelsaRio.Droid;
using Xunit;
using static TelsaRio.Tests.Finger;

namespace TelsaRio.Tests
{
    /// <summary>
    /// The account screens of app settings and sign-in. dev@example.com is a developer and owns
    /// robot Lab (D1) in the test script.
    /// </summary>
    [Collection("phone")]
    public class AccountScreensTests
    {
        private const string Developer = "dev@example.com";

        /// <summary>
        /// Succeeds only once the dashboard is on top, so every later step starts from a signed-in
        /// app.
        /// </summary>
        private static void SignIn(string email, string password)
        {
            OpenSignIn();
            Type(Resource.Id.textViewEmailAddressSign, email);
            Type(Resource.Id.textViewPasswordSign, password);
            Tap(Resource.Id.btnSignin);
            Assert.True(Phone.WaitFor(() => Phone.Top is DashboardMainActivity));
        }

        /// <summary>
        /// Creates the account with password secret123, then signs in with it.
        /// </summary>
        private static void SignInNew(string email)
        {
            // A ResponseException is swallowed only for the developer address, because two tests
            // create that account and the second creation can be refused. For any other email the
            // exception fails the test.
            try
            {
                Phone.Run(() => Cloud.NewAccount(email, "secret123", false, "en", "en-GB", true)).Wait();
            }
            catch (AggregateException e) when (e.InnerException is Cloud.ResponseException && email == Developer)
            {
            }
            SignIn(email, "secret123");
        }

        /// <summary>
        /// ProgressDialog derives from AlertDialog, so it is filtered out; otherwise a spinner
        /// could hide the message alert. Returns null when no alert is open.
        /// </summary>
        private static AlertDialog Alert() => Phone.Run(() => Phone.Dialogs.OfType<AlertDialog>().LastOrDefault(d => !(d is ProgressDialog)));

        private static bool AlertShows(string key) => Phone.WaitFor(() => Alert()?.Message == Language.Get(key));

        private static void PressOk() => Phone.Run(() => Alert().Press(0));

        /// <summary>Taps and returns the alert the tap itself raised, before any request could answer.</summary>
        private static string TapForAlert(int id) => Phone.Run(() =>
        {
            // The click and the read share one Phone.Run call, so only an alert raised during the
            // click itself is seen, such as a local validation error. The result is null if the
            // click raised none.
            Phone.Top.FindViewById(id).PerformClick();
            return Alert()?.Message;
        });

        [Fact]
        public void ResetPasswordFromSignInNamesTheEmailAndCloses()
        {
            var email = NewEmail();
            Phone.Run(() => Cloud.NewAccount(email, "secret123", false, "en", "en-GB", true)).Wait();
            // The address is typed on the sign-in screen before the reset screen opens, so the
            // next assertion checks that it is carried over.
            OpenSignIn();
            Type(Resource.Id.textViewEmailAddressSign, email);
            Tap(Resource.Id.textViewForgotPassword);
            Assert.True(Phone.WaitFor(() => Phone.Top is ResetPasswordActivity));
            Assert.Equal(email, Find<EditText>(Resource.Id.tbxEmail).Text);

            Tap(Resource.Id.buttonReset);
            // The success message has the email formatted into its text, so the expected string is
            // built the same way.
            Assert.True(Phone.WaitFor(() => Alert()?.Message == string.Format(Language.Get("ResetPasswordPostMessage"), email)));
            PressOk();
            Assert.True(Phone.WaitFor(() => Phone.Top is CreateSignInActivity));
        }

        [Fact]
        public void ResetPasswordRefusesMalformedAndUnknownEmails()
        {
            OpenSignIn();
            Tap(Resource.Id.textViewForgotPassword);
            Assert.True(Phone.WaitFor(() => Phone.Top is ResetPasswordActivity));

            // This address has no dot after the @, so it is refused by the format check before any
            // request is sent.
            Type(Resource.Id.tbxEmail, "user@example");
            Assert.Equal(Language.Get("TextInputEmailFormatError"), TapForAlert(Resource.Id.buttonReset));
            PressOk();

            // A fresh address that was never registered, so the cloud answers that no such account
            // exists.
            Type(Resource.Id.tbxEmail, NewEmail());
            Tap(Resource.Id.buttonReset);
            Assert.True(AlertShows("GMessage_NoCloudAccountByThatEmail_Body"));
            PressOk();
            // The screen stays open after the error, so the user can correct the address.
            Assert.True(Phone.Run(() => Phone.Top is ResetPasswordActivity));
        }

        [Fact]
        public void ChangedPasswordIsTheOneTheNextSignInNeeds()
        {
            var email = NewEmail();
            SignInNew(email);
            OpenAppSettings(Resource.Id.robotmenu);
            Tap(Resource.Id.btn_settings_change_password);
            Assert.True(Phone.WaitFor(() => Phone.Top is ChangePasswordActivity));
            Type(Resource.Id.tbPassword, "secret123");
            Type(Resource.Id.tbNewPassword, "newsecret1");
            Type(Resource.Id.tbConfirm, "newsecret1");
            Tap(Resource.Id.btnDone);
            Assert.True(AlertShows("Change_Password_Success"));
            PressOk();
            Assert.True(Phone.WaitFor(() => Phone.Top is AppSettingsActivity));

            OpenSignIn();
            Type(Resource.Id.textViewEmailAddressSign, email);
            Type(Resource.Id.textViewPasswordSign, "secret123");
            Tap(Resource.Id.btnSignin);
            // The old password must now be refused with the inline error text, and only the new
            // one reaches the dashboard.
            Assert.True(Phone.WaitFor(() => Find<TextView>(Resource.Id.textViewErrorMessage).Text == Language.Get("GMessage_WrongEmailOrPassword_Body")));
            SignIn(email, "newsecret1");
        }

        [Fact]
        public void ChangePasswordRefusesUnequalNewOnesAndAWrongOldOne()
        {
            SignInNew(NewEmail());
            OpenAppSettings(Resource.Id.robotmenu);
            Tap(Resource.Id.btn_settings_change_password);
            Assert.True(Phone.WaitFor(() => Phone.Top is ChangePasswordActivity));

            Type(Resource.Id.tbPassword, "secret123");
            Type(Resource.Id.tbNewPassword, "newsecret1");
            Type(Resource.Id.tbConfirm, "newsecret2");
            Assert.Equal(Language.Get("Change_Password_Unequal"), TapForAlert(Resource.Id.btnDone));
            PressOk();

            // The new-password field is left as typed above, and the confirmation now matches it.
            // Only the old password is wrong, so the cloud's refusal is what gets tested.
            Type(Resource.Id.tbPassword, "wrongpass1");
            Type(Resource.Id.tbConfirm, "newsecret1");
            Tap(Resource.Id.btnDone);
            Assert.True(AlertShows("Change_Password_WrongPassword"));
            PressOk();
            Assert.True(Phone.Run(() => Phone.Top is ChangePasswordActivity));
        }

        [Fact]
        public void DevelopersNetworkTestPassesEachTestAndEnds()
        {
            try
            {
                SignInNew(Developer);
                Assert.True(Phone.WaitFor(() => Find<LinearLayout>(Resource.Id.robotsLayout)?.IsShown == true));
                // Selects the first robot on the dashboard, so the settings opened next belong to
                // that robot.
                Phone.Run(() => Find<LinearLayout>(Resource.Id.robotsLayout).GetChildAt(0).PerformClick());
                OpenAppSettings(Resource.Id.toolbar_image_menu);
                Tap(Resource.Id.network_test_wrapper);

                // The network test runs long, so this waits up to 90000 for its END line.
                Assert.True(Phone.WaitFor(() => Find<TextView>(Resource.Id.textViewMessage)?.Text.Contains("\nEND: ") == true, 90000));
                var lines = Find<TextView>(Resource.Id.textViewMessage).Text.Split('\n');
                // Each check must pass three times and no error line may appear.
                Assert.Equal(3, lines.Count(l => l.StartsWith("Google Status Code: OK,")));
                Assert.Equal(3, lines.Count(l => l.StartsWith("App Update Connected: True,")));
                Assert.Equal(3, lines.Count(l => l == "Done WS tests"));
                Assert.DoesNotContain(lines, l => l.StartsWith("Google Error") || l.StartsWith("App Update Error") || l.StartsWith("Websocket Error"));
            }
            finally
            {
                // Clears the developer flag so later tests in the same collection see an ordinary
                // user.
                Phone.Run(() => SharedDataManager.Instance.Data.IsDeveloper = false);
            }
        }

        [Fact]
        public void DeveloperMovesTheAppsCallsToAnotherCloud()
        {
            var production = CloudConnection.Hosts.Single(h => h.Description == "Production");
            try
            {
                SignInNew(Developer);
                OpenSignIn();
                Tap(Resource.Id.btnImSettings);
                var list = Phone.Run(() => Alert().View.FindViewById<ListView>(Resource.Id.listView1));
                var position = CloudConnection.Hosts.IndexOf(production);
                // The list items follow the order of CloudConnection.Hosts, so the host's index
                // there is also its row.
                Phone.Run(() => list.PerformItemClick(list.ItemViews()[position], position, position));

                // The dialog closes on selection, and the HTTP client's base address moves to the
                // chosen host at once.
                Assert.Null(Alert());
                Assert.Equal(production.Host, Cloud.Client.BaseAddress.Host);
                SignIn(Developer, "secret123");
                OpenAppSettings(Resource.Id.robotmenu);
                Assert.Equal("Production", Find<TextView>(Resource.Id.change_cloud_label).Text);
            }
            finally
            {
                Phone.Run(() =>
                {
                    // Points the app back at the default cloud so other tests reach the same host.
                    CloudConnection.BaseUrlHost = CloudConnection.Hosts.Single(h => h.Description == CloudConnection.DefaultCloud).Host;
                    SharedDataManager.Instance.Data.IsDeveloper = false;
                });
            }
        }

        [Fact]
        public void LicenceLabelShowsItsText()
        {
            SignInNew(NewEmail());
            OpenAppSettings(Resource.Id.robotmenu);
            Tap(Resource.Id.btn_settings_open_source);
            Assert.True(Phone.WaitFor(() => Find<TextView>(Resource.Id.opensource_textmit) != null));
            Tap(Resource.Id.opensource_textmit);

            Assert.True(Phone.WaitFor(() => Phone.Top is TermsActivity));
            Assert.Contains("Newtonsoft.Json (Json.NET) - MIT License", Find<TextView>(Resource.Id.termstext).Text);
        }
    }
}
