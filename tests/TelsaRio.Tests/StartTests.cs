using Android.Widget;
using StandIn;
using TelsaRio.Droid;
using Xunit;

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
    }
}
