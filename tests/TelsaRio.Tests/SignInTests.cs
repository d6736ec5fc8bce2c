/*
 * UI tests for the sign-in screen that drive a simulated phone through Finger helpers, each
 * starting from a freshly generated email. They cover registering an account and then signing in
 * with it, the account data's text leaving out the email and hashed password, a wrong password
 * showing the localized error, and an empty password being refused. Phone.Run executes code on the
 * phone's side and returns its result, while Phone.WaitFor polls a condition until it holds.
 */
using System.Threading.Tasks;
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
    /// Sharing the "phone" collection with the other test classes makes xUnit run them one after
    /// another, since they all drive the same phone and the same static managers.
    /// </summary>
    [Collection("phone")]
    public class SignInTests
    {
        [Fact]
        public async Task NewAccountAndItsSignInOpenTheDashboard()
        {
            var email = NewEmail();
            // Logging out before Launch makes the app start on the sign-in screen, where the
            // registration fields are.
            await Phone.Run(SharedDataManager.LogoutAsync);
            Phone.Launch();
            Type(Resource.Id.textViewEmailAddressReg, email);
            Type(Resource.Id.textViewConfirmEmailAddressReg, email);
            Type(Resource.Id.textViewPasswordReg, "secret123");
            Tap(Resource.Id.btnRegisterAccount);
            Assert.True(Phone.WaitFor(() => Phone.Top is DashboardMainActivity));

            OpenSignIn();
            Type(Resource.Id.textViewEmailAddressSign, email);
            Type(Resource.Id.textViewPasswordSign, "secret123");
            Tap(Resource.Id.btnSignin);

            Assert.True(Phone.WaitFor(() => Phone.Top is DashboardMainActivity));
            Assert.True(SharedDataManager.IsLoggedIn());
            Assert.Equal(email, SharedDataManager.Instance.Data.Email);
        }

        [Fact]
        public async Task AccountDataAsTextLeavesOutTheEmailAndPassword()
        {
            var email = NewEmail();
            await Phone.Run(() => Cloud.NewAccount(email, "secret123", false, "en", "en-GB", true));

            var text = Phone.Run(() => SharedDataManager.Instance.Data.ToString());
            Assert.StartsWith("[SharedData:", text);
            Assert.DoesNotContain(email, text);
            // The password is looked for in its SimpleHashPassword form, so the check covers the
            // stored hash and not only the plain text.
            Assert.DoesNotContain("secret123".SimpleHashPassword(), text);
        }

        [Fact]
        public async Task WrongPasswordShowsTheErrorAndStays()
        {
            var email = NewEmail();
            await Phone.Run(() => Cloud.NewAccount(email, "secret123", false, "en", "en-GB", true));
            OpenSignIn();
            Type(Resource.Id.textViewEmailAddressSign, email);
            Type(Resource.Id.textViewPasswordSign, "not-the-password");
            Tap(Resource.Id.btnSignin);

            var expected = Language.Get("GMessage_WrongEmailOrPassword_Body");
            Assert.True(Phone.WaitFor(() => Phone.Top.FindViewById<Android.Widget.TextView>(Resource.Id.textViewErrorMessage).Text == expected));
            // Both conditions are read in one Phone.Run, so the top activity cannot change between
            // the two reads.
            Assert.True(Phone.Run(() => Phone.Top is CreateSignInActivity && Phone.Top.FindViewById(Resource.Id.btnSignin).Enabled));
            Assert.False(SharedDataManager.IsLoggedIn());
        }

        [Fact]
        public void EmptyPasswordIsRefusedBeforeAnyRequest()
        {
            OpenSignIn();
            Type(Resource.Id.textViewEmailAddressSign, NewEmail());

            // The check runs within the tap itself: no request has been sent when it answers.
            var shown = Phone.Run(() =>
            {
                Phone.Top.FindViewById(Resource.Id.btnSignin).PerformClick();
                return Phone.Top.FindViewById<Android.Widget.TextView>(Resource.Id.textViewErrorMessage).Text;
            });

            Assert.Equal(Language.Get("PleaseProvidePassword"), shown);
            // No open dialog is taken as the sign that the refusal happened without any request
            // being sent.
            Assert.False(Phone.Run(() => Phone.Dialogs.Count > 0));
        }
    }
}
