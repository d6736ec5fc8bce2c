/*
 * Walks the robot onboarding flow on the shared phone, starting from a new account with no robots.
 * OpenRobotIdStep brings the app to the robot id field. The main test registers T2, names it Den,
 * picks the first Wi-Fi network, enters its password and finishes on a connected dashboard. The
 * refusal test checks the dialogs shown for an empty id and for an unknown one. Settled treats a
 * screen as reached only once every dialog has closed, so steps that show progress dialogs are not
 * tapped too early.
 */
using System.Linq;
using Android.App;
using Android.Widget;
using StandIn;
using TelsaRio.Common.Common;
using TelsaRio.Common.Common.Model;
using TelsaRio.Common.Functionallity;
using TelsaRio.Droid;
using Xunit;
using static TelsaRio.Tests.Finger;

namespace TelsaRio.Tests
{
    [Collection("phone")]
    public class OnboardingTests
    {
        /// <summary>
        /// A new account on a dashboard without robots: "Connect a new robot", then Next on the
        /// first step opens the robot id step.
        /// </summary>
        private static void OpenRobotIdStep()
        {
            Phone.Run(SharedDataManager.LogoutAsync).Wait();
            Phone.Run(() => Cloud.NewAccount(NewEmail(), "secret123", false, "en", "en-GB", true)).Wait();
            Phone.Launch();
            // Tap would fail on a button that is not yet shown, so the test waits for it first.
            Assert.True(Phone.WaitFor(() => Find<Button>(Resource.Id.newrobot)?.IsShown == true));
            Tap(Resource.Id.newrobot);
            Tap(Resource.Id.buttonNext);
            Assert.NotNull(Find<EditText>(Resource.Id.editTextRobotId));
        }

        /// <summary>
        /// Reads the newest alert dialog on the phone's thread; the result is null when no alert
        /// dialog is open.
        /// </summary>
        private static AlertDialog Dialog() => Phone.Run(() => Phone.Dialogs.OfType<AlertDialog>().LastOrDefault());

        /// <summary>
        /// True only when T is on top and no dialog of any kind remains.
        /// </summary>
        private static bool Settled<T>() => Phone.Top is T && !Phone.Dialogs.Any();

        /// <summary>T2 is factory-new in the test script, with HomeWiFi around it.</summary>
        [Fact]
        public void NewRobotIsRegisteredAndItsDashboardConnected()
        {
            OpenRobotIdStep();
            Type(Resource.Id.editTextRobotId, "T2");
            Tap(Resource.Id.buttonNext);

            // Registering the robot takes longer, so this wait allows 40 s.
            Assert.True(Phone.WaitFor(Settled<Onb_2_Phase1_Activity>, 40000));
            Type(Resource.Id.NameInput, "Den");
            Tap(Resource.Id.NextButton);
            Assert.True(Phone.WaitFor(() => Find<ListView>(Resource.Id.listvieww) != null && !Phone.Dialogs.Any()));
            Phone.Run(() =>
            {
                var networks = Phone.Top.FindViewById<ListView>(Resource.Id.listvieww);
                // Clicks the first network row, passing position 0 and id 0.
                networks.PerformItemClick(networks.ItemViews()[0], 0, 0);
            });
            Type(Resource.Id.editTextWifiPW, "secret123");
            Tap(Resource.Id.NextButton);

            Assert.True(Phone.WaitFor(Settled<Onb_4_FinalInstructionsActivity>, 40000));
            Tap(Resource.Id.btnContinue);
            // Both the local Wi-Fi link and the dashboard's name label must show the new robot
            // before the stored id is checked.
            Assert.True(Phone.WaitFor(() => RobotManager.Instance.Scope.Data.WifiConnected && Find<TextView>(Resource.Id.textRobotName)?.Text == "Den"));
            Assert.Equal("T2", SharedDataManager.Instance.Data.RobotID);
        }

        [Fact]
        public void EmptyAndUnknownRobotIdsAreRefusedWithTheirDialogs()
        {
            OpenRobotIdStep();

            // Next is tapped with the field still empty.
            Tap(Resource.Id.buttonNext);
            Assert.Equal(Language.Get("please_enter_correct"), Dialog()?.Title);
            // Press(0) closes the dialog by its first button, so the next step can reach the
            // screen.
            Phone.Run(() => Dialog().Press(0));

            Type(Resource.Id.editTextRobotId, "NO-SUCH-ROBOT");
            Tap(Resource.Id.buttonNext);
            Assert.True(Phone.WaitFor(() => Dialog()?.Title == Language.Get("cannotFindRobotByID_header")));
            // The unknown id leaves the user on the onboarding activity.
            Assert.True(Phone.Run(() => Phone.Top is Onb_0_OnBoardingActivity));
            Phone.Run(() => Dialog().Press(0));
        }
    }
}
