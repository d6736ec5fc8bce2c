/*
 * Connects the phone to the robot's own Wi-Fi network, then locates the robot on it and passes its
 * id, IP address and name to Onb_2_Phase1_Activity. OnCreate reads the robot id from the intent,
 * derives the target network name, asks UiHelper to connect and starts UpdateCurrentWifi, a
 * polling loop that shows the current network and controls the Next button. The loop and
 * TryToFindRobot share timerStop: a search started by Next, or by the loop once the target network
 * is confirmed, ends the polling. timerEnable pauses the loop while the activity is paused, and
 * QuitSetup unbinds the Wi-Fi network before leaving.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using TelsaRio.Common;
using TelsaRio.Common.Common;
using System.Net.Http;
using System.Threading.Tasks;
using TelsaRio.Common.Functionallity;
using Android.Net;
using TelsaRio.Common.RobotCommunications;

namespace TelsaRio.Droid
{
    [Activity(Label = "3Dvision", Theme = "@style/BratazoOnboardingTheme", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class Onb_1_ConnectToAPActivity : OnboardingBaseActivity
    {
        private string robotId;
        private string targetWifi;
        private Button btnNext;
        /// <summary>
        /// timerStop ends the polling loop for good, while timerEnable only skips its work during a
        /// pause.
        /// </summary>
        private bool timerStop;
        /// <summary>
        /// Records that the Wi-Fi picker was opened, which lets Next appear even when no SSID can
        /// be read.
        /// </summary>
        private bool userclickNetwork;
        private bool timerEnable = true;


        protected override void QuitSetup()
        {
             UnbindWifiNetwork();
             base.QuitSetup();
        }
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent("Onboarding:Step3 Connect to robot");

            robotId = Intent.GetStringExtra(ROBOT_ID);
            targetWifi = HelperFunctions.GetRobotWifi(robotId);


            SetContentView(Resource.Layout.onb_1_screen_2_wifi);

            UiHelper.ConfigureGUI(this, FindViewById<ViewGroup>(Resource.Id.rootView));

            OnBoardingHelper.ShowStepline(this, 3, 6);

            btnNext = FindViewById<Button>(Resource.Id.buttonNext);

            Button buttonBack = FindViewById<Button>(Resource.Id.buttonBack);
            buttonBack.Click += (sender, e) =>
            {
                AreYouSureToQuit();
            };
            btnNext.Click += async (sender, e) =>
            {
                await TryToFindRobot();
            };
            var wifiSettingsButton = FindViewById(Resource.Id.wifi_settings_button);
            wifiSettingsButton.Click += (sender, e) =>
            {
                userclickNetwork = true;
                Microsoft.AppCenter.Analytics.Analytics.TrackEvent("Onboarding:Step3 Wifi settings button");
                var intent = new Intent(Android.Net.Wifi.WifiManager.ActionPickWifiNetwork);
                intent.SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearTop);
                this.StartActivity(intent);
            };

            // Without a known network name, the instruction text keeps its layout default.
            if (!string.IsNullOrEmpty(targetWifi))
            {
                FindViewById<TextView>(Resource.Id.textViewText).Text = targetWifi;
            }
            UpdateCurrentWifi();
            UiHelper.TryConnectToWifi(this, targetWifi);

        }
        /// <summary>
        /// Returns the first network of type Wi-Fi that the system lists, even if there are
        /// several, or null when there is none.
        /// </summary>
        Network FindWifiNetwork(ConnectivityManager connectivityManager)
        {
            foreach (Network network in connectivityManager.GetAllNetworks())
            {
                NetworkInfo networkInfo = connectivityManager.GetNetworkInfo(network);
                if (networkInfo.Type == ConnectivityType.Wifi)
                {
                    System.Console.WriteLine("found network: " + networkInfo);
                    return network;
                }
            }
            return null;
        }
        private void BindProcessToHotSpot()
        {
            try
            {
                // Binding needs Lollipop; from Marshmallow BindProcessToNetwork is used, and
                // before that the static SetProcessDefaultNetwork, so the process's new
                // connections go over the found Wi-Fi network even if it has no internet.
                if ((int)Build.VERSION.SdkInt >= Build.VERSION_CODES.Lollipop)
                {
                    System.Console.WriteLine("Bind process to hot spot: for SdkInt: " + Build.VERSION.SdkInt);
                    ConnectivityManager connectivityManager = (ConnectivityManager)this.GetSystemService(ConnectivityService);
                    var network = FindWifiNetwork(connectivityManager);
                    if (network != null)
                    {
                        System.Console.WriteLine("Found wifi network");
                        if ((int)Build.VERSION.SdkInt >= Build.VERSION_CODES.M)
                        {
                            System.Console.WriteLine("connectivityManager.BindProcessToNetwork(network);");
                            connectivityManager.BindProcessToNetwork(network);
                        }
                        else
                        {
                            System.Console.WriteLine("ConnectivityManager.SetProcessDefaultNetwork(network);");
                            ConnectivityManager.SetProcessDefaultNetwork(network);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are only reported as non-critical, and the search goes on without the
                // binding.
                Console.WriteLine(ex);
                PlatformSpecific.Instance.RayGunClientSendInBackground(ex, new System.Collections.Generic.List<string> { "non-critical", "BindProcessToHotSpot" });
            }
        }
        private async Task TryToFindRobot()
        {
            try
            {
                BindProcessToHotSpot();
                // The polling loop ends at its next check and is not restarted here, even if the
                // search below fails.
                timerStop = true;
                // FindPhase1 gets a 15-second Task.Delay and false, where screen 1's lookup passes
                // 10 seconds and true; a null result means no robot was found.
                var result = await AlertMessage.ShowLoading(this, FindRobot2Helper.FindPhase1(robotId, Task.Delay(15 * 1000), false));
                if (result == null)
                    throw new LocalizedException("CouldNotFindRobot");
                if (result.GAR != OB.GAR.SETUP)
                {
                    PlatformSpecific.Instance.RayGunClientSendInBackground(new Exception(), new System.Collections.Generic.List<string> { "Unknown error", "robot.GAR != OB.GAR.SETUP" });
                    throw new LocalizedException("ErrorSetupPhase");
                }
                // A found robot whose id differs from the requested one is refused.
                if (result.RobotID != robotId)
                    throw new Exception("Wrong robot id");
                var ip = result.IPAdress.ToString();
                var robotName = result.RobotName;
                Intent intent = new Intent(this, typeof(Onb_2_Phase1_Activity));
                intent.PutExtra(ROBOT_ID, robotId);
                intent.PutExtra(IP_ADDR, ip);
                intent.PutExtra(ROBOT_NAME, robotName);
                StartActivity(intent);
                Finish();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                AlertMessage.ShowError(this, ex);
            }
        }
        protected override void OnResume()
        {
            base.OnResume();
            timerEnable = true;
        }
        protected override void OnPause()
        {
            base.OnPause();
            timerEnable = false;
        }
        protected override void OnDestroy()
        {
            timerStop = true;
            base.OnDestroy();
        }
        private async void UpdateCurrentWifi()
        {
            // Checks the current SSID about every 100 ms until timerStop is set.
            while (!timerStop)
            {
                if (timerEnable)
                {
                    string foundWifi = GetCurrentSSID();
                    var textViewFoundWifi = FindViewById<TextView>(Resource.Id.textViewCurrentWifi);
                    if(string.IsNullOrEmpty(foundWifi) || string.IsNullOrEmpty(targetWifi))
                    {
                        // With no target name Next shows at once; with no readable SSID it shows
                        // only after the user has opened the Wi-Fi picker.
                        if(string.IsNullOrEmpty(targetWifi) || (string.IsNullOrEmpty(foundWifi) && userclickNetwork))
                        {
                            btnNext.Visibility = ViewStates.Visible;
                        }

                    }
                    else if (foundWifi == targetWifi || foundWifi == "<unknown ssid>" || foundWifi == null)
                    {
                        textViewFoundWifi.Text = Resources.GetString(Resource.String.onboarding_screen1_good_wifi);
                        btnNext.Visibility = ViewStates.Visible;
                        // Next or the activity's end may have stopped the polling during the wait.
                        if(await UiHelper.WaitForWifiConnect(this, targetWifi) && !timerStop)
                        {
                            await TryToFindRobot();
                            return;
                        }
                    }
                    else
                    {
                        // On any other network its name is shown and Next is hidden, so the user
                        // has to switch networks first.
                        textViewFoundWifi.Text = string.Format( Common.Common.Language.Get("ConnectToNewRobot_CurrentNetwork"), foundWifi);
                        btnNext.Visibility = ViewStates.Invisible;
                    }
                }
                await Task.Delay(100);
            }
        }
        public override void OnBackPressed()
        {
            AreYouSureToQuit();
        }
    }
}
