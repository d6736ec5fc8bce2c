/*
 * Runs the first onboarding steps in one activity that swaps between two layouts chosen by the
 * screen field. Screen 1 loops an instruction video, and screen 2 takes a robot id that is typed
 * in or read from a CODE_128 barcode. Moving between screens changes screen and calls OnCreate
 * again, which re-runs base setup and rebuilds the layout. From screen 1, a phone already on a
 * robot network whose SSID matches a stored certificate's robot goes straight to
 * Onb_2_Phase1_Activity. Otherwise the flow reaches screen 2, where SetupNetwork fetches the
 * robot's thumbprint and hands the id to Onb_1_ConnectToAPActivity. The MediaPlayer and the
 * keepplay flag are shared by play, the surface callbacks, screen 1's Next handler and OnDestroy.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Android.App;
using Android.Content;
using Android.Media;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using ZXing.Mobile;
using TelsaRio.Common;
using System.Runtime;
using System.Threading.Tasks;
using System.Net.Http.Headers;
using TelsaRio.Common.Functionallity;
using TelsaRio.Common.Common;
using TelsaRio.Common.RobotCommunications;
using Android.Net;
using Android.Net.Wifi;
using Android.Support.V4.App;
using ZXing;
using static TelsaRio.Common.Common.Model.Cloud;

namespace TelsaRio.Droid
{
    [Activity(Label = "3Dvision", Theme = "@style/BratazoOnboardingTheme", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class Onb_0_OnBoardingActivity : OnboardingBaseActivity, Android.Media.MediaPlayer.IOnPreparedListener, ISurfaceHolderCallback
    {
        private const int waitBetweenRequestLandscapeOrientation = 100; //Milliseconds between requests
        private const int waitUntilItsTakeToLong = 30000; //Milliseconds to give up to get landscape orientation.
        /// <summary>
        /// SSID prefix that marks a robot's own network; both screen 1's Next handler and
        /// SetupNetwork compare the current SSID against it after stripping the quotes Android puts
        /// around SSIDs.
        /// </summary>
        private const string robotWIFIprefix = "3Dvision";
        private VideoView videoView;
        private EditText editTextRobotId;
        /// <summary>
        /// Kept from OnCreate so that the manual OnCreate calls used for screen changes pass on the
        /// same bundle.
        /// </summary>
        private Bundle _savedInstanceState;

        protected override void OnResume()
        {
            base.OnResume();
            // Resuming on screen 1 rebuilds that screen, so play runs again with a fresh
            // MediaPlayer; screen 2 is left as it was.
            if(screen == 1)
            {
                OnCreate(_savedInstanceState);
            }
        }
        protected override void OnDestroy()
        {
            // Stop raises no Completion, so a stopped player is released here.
            player?.Release();
            player = null;
            base.OnDestroy();
        }
        public override void OnBackPressed()
        {

            // Back on the scan screen returns to screen 1 instead of quitting; on screen 1 the
            // user is asked to confirm leaving.
            if (screen == 2)
            {
                screen = 1;
                OnCreate(_savedInstanceState);
            }
            else
            {
                AreYouSureToQuit();
            }

        }

        /// <summary>
        /// Current step: 1 is the turn-robot video screen and 2 is the robot id screen; any other
        /// value makes OnCreate set no layout at all.
        /// </summary>
        private int screen = 1;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            _savedInstanceState = savedInstanceState;

            switch (screen)
            {
                case 1:
                    ShowTurnRobotScreen();
                    break;
                case 2:
                    ShowScanScreen();
                    break;

            }

        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);

            // An empty saved-state bundle gets one placeholder entry, so the bundle passed on is
            // never empty.
            if (outState.IsEmpty)
            {
                outState.PutBoolean("bug:fix", true);
            }
        }


        private void ShowScanScreen()
        {
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent("Onboarding:Step2 Scan barcode");
            SetContentView(Resource.Layout.onb_0_screen_2_robot_id);
            FindViewById<TextView>(Resource.Id.textView1).Typeface = tfbold;
            FindViewById<TextView>(Resource.Id.textView2).Typeface = tf;

            Button buttonScan = FindViewById<Button>(Resource.Id.buttonScan);
            editTextRobotId = FindViewById<EditText>(Resource.Id.editTextRobotId);
            // For this one account email the id field starts filled with a fixed id; for every
            // other account it starts empty.
            if(SharedDataManager.Instance.Data.Email.Equals("a@a.com"))
            {
                editTextRobotId.Text = "9002578776280003810568790007";
            }
            editTextRobotId.Typeface = tf;
            buttonScan.Typeface = tfbold;
            buttonScan.Click += async (sender, e) =>
            {
                // AskScanPermission sets waitingForPermission only when it sends a request, and
                // then scanning waits for OnRequestPermissionsResult; otherwise the scan starts
                // right here.
                AskScanPermission();

                if (!waitingForPermission)
                {
                    await ScanBarcode();
                }
            };

            Button buttonNext = FindViewById<Button>(Resource.Id.buttonNext);
            buttonNext.Typeface = tfbold;
            buttonNext.Click += (sender, e) =>
            {
                // Only an empty field is refused here; any other text goes to SetupNetwork, where
                // a NotFound reply from the thumbprint download shows the cannot-find-robot
                // message.
                if (editTextRobotId.Text.Length > 0)
                {
                    SetupNetwork();
                }
                else
                {
                    AlertMessage.Show(this, String.Format(this.Resources.GetString(Resource.String.please_enter_correct), ""),
                        String.Format(this.Resources.GetString(Resource.String.do_you_want_to_continue), ""), null);
                }
            };


            Button buttonBack = FindViewById<Button>(Resource.Id.buttonBack);
            buttonBack.Typeface = tfbold;
            buttonBack.Click += (sender, e) =>
            {
                // Decrements screen from 2 to 1 and rebuilds, which restarts the video.
                screen--;
                OnCreate(_savedInstanceState);
            };

            OnBoardingHelper.ShowStepline(this, 2, 7);
        }
        private bool waitingForPermission = false;
        /// <summary>
        /// canScan keeps the last decision, so a permission result that arrives while nothing is
        /// awaited reuses the previous outcome.
        /// </summary>
        private bool canScan = false;
        public override async void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            if (waitingForPermission)
            {
                // A camera granted earlier was not asked again, so it has no entry in the result.
                canScan = PlatformChecks.IsPermissionGranted(this, Android.Manifest.Permission.Camera);
                // Example: camera and location are asked, the user grants camera and denies
                // location; the loop finds camera Granted and scanning starts, because only the
                // camera decides.
                for (int i = 0; i < permissions.Length; i++)
                {
                    if (permissions[i] == Android.Manifest.Permission.Camera)
                    {
                        if (grantResults[i] == Android.Content.PM.Permission.Granted)
                            canScan = true;
                    }
                }
                waitingForPermission = false;
            }
            if (canScan)
            {
                await ScanBarcode();
            }
            else
            {
                Microsoft.AppCenter.Analytics.Analytics.TrackEvent("Onboarding:Step2 Deny permission");
                AlertMessage.Show(this, Resources.GetString(Resource.String.cannotControlCamera_header),
                    Resources.GetString(Resource.String.cannotControlCamera_message), null);
            }

        }



        private void AskScanPermission()
        {
            List<string> permissionsToAsk = new List<string>();
            List<string> permissions = new List<string>();
            // From Android 8.1 (OMr1) the two location permissions are requested as well; older
            // versions ask only for camera and flashlight.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.OMr1)
            {
                permissions.Add(Android.Manifest.Permission.Camera);
                permissions.Add(Android.Manifest.Permission.Flashlight);
                permissions.Add(Android.Manifest.Permission.AccessCoarseLocation);
                permissions.Add(Android.Manifest.Permission.AccessFineLocation);
            }
            else
            {
                permissions.Add(Android.Manifest.Permission.Camera);
                permissions.Add(Android.Manifest.Permission.Flashlight);
            }
            foreach (string permission in permissions)
            {
                // A permission is asked only if the manifest declares it and it is not granted
                // yet, so when all are granted no dialog opens and waitingForPermission keeps its
                // value.
                if (ZXing.Mobile.PlatformChecks.IsPermissionInManifest(this, permission) && !ZXing.Mobile.PlatformChecks.IsPermissionGranted(this, permission))
                {
                    permissionsToAsk.Add(permission);

                }
            }

            if (permissionsToAsk.Any())
            {
                // The return value of RequestPermissions becomes the waiting flag that the click
                // handler and OnRequestPermissionsResult check.
                waitingForPermission = PlatformChecks.RequestPermissions(this, permissionsToAsk.ToArray(), 101);
            }
        }


        private int ConvertPixelsToDp(float pixelValue)
        {
            return (int)((pixelValue) / Resources.DisplayMetrics.Density);
        }

        private void ShowTurnRobotScreen()
        {
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent("Onboarding:Step1 Turn robot");

            SetContentView(Resource.Layout.onb_0_Screen_1_TurnRobot);
            var path = "videofiles/turnrobot.mp4";
            FindViewById<TextView>(Resource.Id.textViewInstruction).Typeface = tfbold;
            FindViewById<TextView>(Resource.Id.textViewText).Typeface = tf;
            FindViewById<TextView>(Resource.Id.textViewText1).Typeface = tf;
            // Screens under 1200 pixels tall use videoView1 and taller ones videoView2; only the
            // chosen view is made visible, and play attaches to it.
            if(Resources.DisplayMetrics.HeightPixels < 1200)
            {
                videoView = FindViewById<VideoView>(Resource.Id.videoView1);
                videoView.Visibility = ViewStates.Visible;
            }else
            {
                videoView = FindViewById<VideoView>(Resource.Id.videoView2);
                videoView.Visibility = ViewStates.Visible;
            }
            play(path);

            OnBoardingHelper.ShowStepline(this, 1, 8);

            Button buttonNext = FindViewById<Button>(Resource.Id.buttonNext);
            buttonNext.Typeface = tfbold;
            buttonNext.Click += async (sender, e) =>
            {
                WifiManager wifiManager = (WifiManager)Application.Context.GetSystemService(WifiService);
                if(!wifiManager.IsWifiEnabled)//need on for some devices to be able to check ssid.
                {
                    wifiManager.SetWifiEnabled(true);
                }
                // Quotes are stripped so the SSID can equal both the prefix and the names from
                // GetRobotWifi.
                string currentSsid = UiHelper.getCurrentSsid(this).Replace("\"", "");
                if (currentSsid.StartsWith(robotWIFIprefix))
                {
                    // Each stored certificate's robot id is mapped to its network name; on the
                    // first match the robot is searched, and whether that succeeds or throws, the
                    // handler returns without changing screen.
                    foreach(var certData in SharedDataManager.Instance.Data.CertificateData)
                    {
                        string robotid = certData.RobotID;
                        string wifi = HelperFunctions.GetRobotWifi(robotid);

                        if (currentSsid == wifi)
                        {
                            try
                            {
                                await FindRobotAndTakeAction(robotid);
                            }
                            catch (Exception ex)
                            {
                                AlertMessage.ShowError(this, ex, null);
                            }
                            return;
                        }
                    }
                    // On a robot network that matches no stored certificate, the user moves on to
                    // screen 2 to enter that robot's id.
                    screen++;
                   
                    OnCreate(_savedInstanceState);
                }
                else if (!UiHelper.CheckInternetConnection())
                {
                    // Not on a robot network and without internet: the dialog's OK button opens
                    // the system Wi-Fi picker, and screen 1 stays.
                    UiHelper.PresentCustomButton(this, GetString(Resource.String.wifi_setup_dialog_noftdwifi_header)
                      , GetString(Resource.String.wifi_setup_dialog_notconnected_text)
                      , GetString(Resource.String.wifi_setup_manual_configure_wifi_ok_cancel_cancelText)
                      , GetString(Resource.String.wifi_setup_manual_configure_wifi_ok_cancel_okText), () =>
                      {
                          Intent wifiIntent = new Intent(Android.Net.Wifi.WifiManager.ActionPickWifiNetwork);
                          wifiIntent.SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearTop);
                          this.StartActivity(wifiIntent);
                      }
                      , null);
                }
                else
                {
                    screen++;
                    // Clearing keepplay before Stop keeps a late Completion from restarting the
                    // player. Stop raises no Completion, so the player is released when screen 1
                    // is rebuilt or the activity is destroyed.
                    keepplay = false;
                    player.Stop();
                    OnCreate(_savedInstanceState);
                }
            };

            Button buttonBack = FindViewById<Button>(Resource.Id.buttonBack);
            buttonBack.Typeface = tfbold;
            buttonBack.Click += (sender, e) =>
            {
                AreYouSureToQuit();
            };
        }
        /// <summary>
        /// Any exception from FindPhase1, which is given a 10-second Task.Delay, becomes a null
        /// result, so the caller handles every failure with a single null check.
        /// </summary>
        static async Task<FoundRobot> FindRobot(string robotID)
        {
            try
            {
                return await FindRobot2Helper.FindPhase1(robotID, Task.Delay(10 * 1000), true);
            }
            catch (Exception err)
            {
                Console.WriteLine("Ignore: " + err.Message);
                //Ignore here, will get error when scanning for robot in other activity
                return null;
            }
        }
        private async Task FindRobotAndTakeAction(string robotID)
        {
            var robot = await FindRobot(robotID);
            if (robot == null)
            {
                // No dialog is shown once the activity is finishing.
                if (!(IsFinishing))
                {
                    AlertMessage.Show(this, Resources.GetString(Resource.String.couldNotFindRobot_header), Resources.GetString(Resource.String.couldNotFindRobot_message), null);
                }
                return;
            }
            // Only a robot reporting OB.GAR.SETUP is contacted further; any other state is shown
            // as a connection error.
            if (robot.GAR == OB.GAR.SETUP)
            {
                await HandleRobotPhase1(robot);
                return;
            }
            else
            {
                if (!(IsFinishing))
                {
                    AlertMessage.Show(this, Resources.GetString(Resource.String.connectionError_header), Resources.GetString(Resource.String.connectionError_message), null);
                }
                return;
            }
        }
        private async Task HandleRobotPhase1(FoundRobot robot)
        {
            var robotClient = await RobotClient.Create(robot.RobotID, robot.IPAdress ,true);
            // Only a robot answering Phase1 goes on to pairing. Its thumbprint is fetched first,
            // and a failure there throws out of this method to the Next button, which shows it.
            if (robotClient.ResponseCode == RobotClient.Response.Ok)
            {
                await SharedDataManager.Instance.GetOrDownloadThumbprintThrows(robot.RobotID);
                Intent intent = new Intent(this, typeof(Onb_2_Phase1_Activity));
                intent.PutExtra(ROBOT_ID, robot.RobotID);
                intent.PutExtra(IP_ADDR, robot.IPAdress.ToString());
                intent.PutExtra(ROBOT_NAME, robot.RobotName);
                StartActivity(intent);
                Finish();
            }
            else if (robotClient.ResponseCode == RobotClient.Response.Phase2)
            {
                // A Phase2 reply is shown as a pairing error, and the user stays on screen 1.
                AlertMessage.Show(this, Resources.GetString(Resource.String.pairingError_header), Resources.GetString(Resource.String.pairingError_message), null);
            }
            else
            {
                AlertMessage.Show(this, Resources.GetString(Resource.String.connectionError_header), Resources.GetString(Resource.String.connectionError_message), null);
            }
        }

        /// <summary>
        /// As an async void method it cannot pass exceptions to the button handler or ScanBarcode
        /// that start it, so every failure is caught and shown here.
        /// </summary>
        private async void SetupNetwork()
        {
            try
            {
                bool tryWithoutWIFI = false;
                // The loading dialog is disposed when the using block ends, before the catch shows
                // any error dialog.
                using (AlertMessage.ShowLoadingDisposable(this))
                {
                    string robotId = editTextRobotId.Text;
                    // Throws when the thumbprint cannot be fetched; a ResponseException with
                    // NotFound means the id is unknown and gets its own message below.
                    await SharedDataManager.Instance.GetOrDownloadThumbprintThrows(robotId);

                    WifiManager wifiManager = (WifiManager)Application.Context.GetSystemService(WifiService);
                    // If the phone is on a robot network and there is still no thumbprint for this
                    // id, Wi-Fi is switched off for 5 seconds and then back on before moving on.
                    if (wifiManager.ConnectionInfo.SSID.Replace("\"", "").StartsWith(robotWIFIprefix)
                        && string.IsNullOrWhiteSpace(SharedDataManager.Instance.GetThumbprint(robotId)))
                    {
                        tryWithoutWIFI = true;
                        wifiManager.SetWifiEnabled(false);
                        await Task.Delay(5000);
                    }
                    if (tryWithoutWIFI) { wifiManager.SetWifiEnabled(true); }

                    // Only the robot id is passed on; the next activity derives the network name
                    // from it.
                    Intent intent = new Intent(this, typeof(Onb_1_ConnectToAPActivity));
                    intent.PutExtra(ROBOT_ID, robotId);
                    StartActivity(intent);
                    Finish();
                }

            }
            catch (Exception ex)
            {
                if (ex is ResponseException && ((ResponseException)ex).StatusCode == System.Net.HttpStatusCode.NotFound)
                {
                    AlertMessage.Show(this, Resources.GetString(Resource.String.cannotFindRobotByID_header), Resources.GetString(Resource.String.cannotFindRobotByID_message), null);
                    return;
                }
                AlertMessage.ShowError(this, ex, null);
            }

        }
        private async Task ScanBarcode()
        {
            // A new scanner with the custom overlay is built for each call; the overlay's torch
            // button toggles the flash and only logs errors.
            MobileBarcodeScanner zscanner = new MobileBarcodeScanner();
            MobileBarcodeScanner.Initialize(Application);
            View overlay = LayoutInflater.Inflate(Resource.Layout.zxing_overlay, null);
            zscanner.CustomOverlay = overlay;
            zscanner.UseCustomOverlay = true;
            overlay.FindViewById<Button>(Resource.Id.btnToggleTorch).Click += (sender3, e3) =>
            {
                try
                {
                    zscanner.ToggleTorch();
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                }
            };


            // The loading dialog is dismissed on both the result path and the exception path.
            ProgressDialog pd = AlertMessage.ShowLoading(this);
            try
            {
                Console.WriteLine("Start new barcode scanning");
                var result = await zscanner.Scan(OnBoardingHelper.GetTheMobileBarcodeScanningOptions(BarcodeFormat.CODE_128));
                Console.WriteLine("Barcode scanning done, gotresult={0}", result != null);
                AlertMessage.Dismiss(ref pd);
                // A null result leaves the field unchanged; a decoded code replaces the text and
                // goes straight to SetupNetwork.
                if (result != null)
                {
                    editTextRobotId.SetText(result.Text, TextView.BufferType.Editable);
                    SetupNetwork();
                    return;
                }

            }
            catch (Exception ex)
            {
                Console.WriteLine("Failed scanning: " + ex);
                AlertMessage.Dismiss(ref pd);
                // Failures are reported in the background with the tag scanning, and no message is
                // shown to the user.
                PlatformSpecific.Instance.RayGunClientSendInBackground(ex, new List<string>{ "scanning" });
            }
        }

        ///SURFACEHOLDER VideoView

        MediaPlayer player;
        /// <summary>
        /// While keepplay is true, every Completion restarts playback, so the video loops; it is
        /// cleared before a stop so that no Completion restarts it.
        /// </summary>
        bool keepplay;
        void play(String fullPath)
        {
            // The activity registers as the holder's callback so that SurfaceCreated can attach
            // the player's display and SurfaceDestroyed can stop it.
            ISurfaceHolder sh = videoView.Holder;
            sh.SetType(SurfaceType.PushBuffers);
            sh.AddCallback(this);

            // A rebuilt screen 1 plays again with a new player, so the previous one is released.
            player?.Release();
            player = new MediaPlayer();
            var descriptor = Assets.OpenFd(fullPath);

            if (descriptor != null)
            {
                player.SetDataSource(descriptor.FileDescriptor, descriptor.StartOffset, descriptor.Length);
                keepplay = true;
                // Once keepplay is cleared, a Completion releases the player only if it is not
                // playing, and then clears the field.
                player.Completion += (object sender, EventArgs args) =>
                {
                    if (player != null)
                    {
                        if (keepplay)
                        {
                            player.Start();
                        }
                        else if (!player.IsPlaying)//Don't release if not fully stopped. App may crash.
                        {
                            player.Release();
                            player = null;
                        }
                    }
                };

                try
                {

                    System.GC.Collect();
                    // Prepare is synchronous, so Start follows directly; a failure is logged and
                    // reported with the tag play-video, and no video plays.
                    player.Prepare();
                    player.Start();
                }

                catch (Exception ex)
                {
                    Console.WriteLine(ex);
                    PlatformSpecific.Instance.RayGunClientSendInBackground(ex, new List<string> { "play-video" });
                }
            }

        }

        public void OnPrepared(MediaPlayer mp)
        {
        }

        public void SurfaceChanged(ISurfaceHolder holder, [GeneratedEnum] Android.Graphics.Format format, int width, int height)
        {
        }

        public void SurfaceCreated(ISurfaceHolder holder)
        {
            // Hands the new surface to the player created in play, so the video shows in the
            // chosen VideoView.
            player.SetDisplay(holder);
        }

        public void SurfaceDestroyed(ISurfaceHolder holder)
        {
            // When the surface goes away, looping is turned off and playback stopped; the player
            // object stays until play or OnDestroy releases it.
            if (player != null)
            {
                keepplay = false;
                player.Stop();
            }
        }
    }
}
