using System.Threading.Tasks;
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
    public class StartTests
    {
        [Fact]
        public void LoggedOutStartOpensSignInWithEmailAndPasswordFields()
        {
            Assert.True(Phone.WaitFor(() => Phone.Top is CreateSignInActivity && Phone.Activities.Count == 1));
            Phone.Run(() =>
            {
                Assert.NotNull(Phone.Top.FindViewById<EditText>(Resource.Id.textViewEmailAddressReg));
                Assert.NotNull(Phone.Top.FindViewById<EditText>(Resource.Id.textViewPasswordReg));
            });
        }

        /// <summary>The app started again on the stored preferences of a signed-in account, with no robot picked.</summary>
        [Fact]
        public async Task SignedInStartOpensTheDashboardWithTheAccountsRobotList()
        {
            var email = NewEmail();
            await Phone.Run(SharedDataManager.LogoutAsync);
            await Phone.Run(() => Cloud.NewAccount(email, "secret123", false, "en", "en-GB", true));
            Phone.Launch();

            // The list shows once the cloud took the stored credentials; a refusal would open sign-in.
            Assert.True(Phone.WaitFor(() => Find<LinearLayout>(Resource.Id.robotsLayout)?.IsShown == true));
            Assert.True(Phone.Run(() => Phone.Top is DashboardMainActivity && Phone.Activities.Count == 1));
            Assert.Equal(email, SharedDataManager.Instance.Data.Email);
            OpenSignIn();
        }
    }
}
