/*
 * Drives the onboarding screen that waits for a robot to appear on the home Wi-Fi and then
 * registers it with the user's cloud account. OnCreate reads the robot and network details from
 * the launching intent, binds six status panels and starts two loops side by side. SearchForRobot
 * awaits discovery, then connects, has the robot sign a cloud cookie and adds the robot to the
 * account. UpdateGUI polls every 100 ms and picks the visible panel from the shared haveFoundRobot
 * flag, the elapsed search time and the phone's current SSID. The stop completion source lets
 * OnDestroy or a restarted search cancel a pending discovery.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Microsoft.AppCenter.Analytics;
using TelsaRio.Common.Common;
using TelsaRio.Common.Common.Model;
using TelsaRio.Common.Functionallity;
using TelsaRio.Common.RobotCommunications;
using TelsaRio.Common.Services;

namespace TelsaRio.Droid
{

    [Activity(Label = "3Dvision", Theme = "@style/BratazoOnboardingTheme", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class Onb_3_SearchingForRobotActivity : OnboardingBaseActivity
    {
        /// <summary>
        /// Milliseconds of counted search time before the screen starts checking which network the
        /// phone is on; until then only the First10 panel is shown.
        /// </summary>
        const int First10Length = 15000;
        /// <summary>
        /// Milliseconds after which, with no robot found and the phone on the expected or an
        /// unknown network, the TakingLongTime panel replaces the spinner.
        /// </summary>
        const int AbnormallyLongTime = 40000;
        /// <summary>
        /// Keeps the UpdateGUI loop running; OnDestroy clears it, so the loop exits after its
        /// current delay.
        /// </summary>
        bool updateGUI = true;
        /// <summary>
        /// Completing this cancels the discovery awaited in FindRobot; SearchForRobot replaces it
        /// on every call, so FindRobot must only run after SearchForRobot has created it.
        /// </summary>
        TaskCompletionSource<object> stop;
        const int GUIUpdateInterval = 100;
        string robotId;
        string robotName;
        string wifiName;
        string wifiPassword;
        bool haveFoundRobot = false;
        /// <summary>
        /// Not wall-clock time: it grows by GUIUpdateInterval only on UpdateGUI ticks while the
        /// activity is resumed, so paused time does not count. For example, 150 active ticks reach
        /// 15000 and end the First10 phase.
        /// </summary>
        int elapsedTimeSinceSearchStarted;
        State state;
        /// <summary>
        /// While false, UpdateGUI neither changes panels nor advances the elapsed time.
        /// </summary>
        bool isActive;

        /// <summary>
        /// Each value matches one panel, and SetState makes only that panel visible.
        /// </summary>
        enum State { First10, CorrectNetwork, WrongNetwork, TakingLongTime, NoSSID, Initializing }

        // GUI objects
        TextView lblCurrentWifi;
        ViewGroup first10;
        ViewGroup wrongNetwork;
        ViewGroup noSSID;
        ViewGroup takingLongTime;
        ViewGroup correctNetwork;
        ViewGroup initializing;
        View loadingIndicator;

        protected override void OnResume()
        {
            base.OnResume();
            isActive = true;
        }

        protected override void OnPause()
        {
            base.OnPause();
            isActive = false;
        }

        void OpenNetworkSettings(object sender, EventArgs e)
        {
            // Opens the system Wi-Fi picker so the user can switch networks; the buttons on the
            // wrong-network and no-SSID panels call it.
            var intent = new Intent("android.net.wifi.PICK_WIFI_NETWORK");
            intent.SetFlags(ActivityFlags.FromBackground | ActivityFlags.ClearWhenTaskReset | ActivityFlags.SingleTop);
            StartActivity(intent);
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            Analytics.TrackEvent("Onboarding:Step7 Search robot");

            base.OnCreate(savedInstanceState);
            // A missing extra gives null, which then flows into the labels, the discovery call and
            // the Wi-Fi connect attempts.
            robotId = Intent.GetStringExtra(ROBOT_ID);
            robotName = Intent.GetStringExtra(ROBOT_NAME);
            wifiName = Intent.GetStringExtra(WIFI_NAME);
            wifiPassword = Intent.GetStringExtra(WIFI_PASSWORD);

            SetContentView(Resource.Layout.onb_activity_3_searchingforrobot);
            UiHelper.ConfigureGUI(this, FindViewById<ViewGroup>(Resource.Id.layout_for_top_padding));

            InitGUI();

            updateGUI = true;
#pragma warning disable 4014
            // Assigned directly rather than through SetState, so no panel visibility changes here,
            // and UpdateGUI's first SetState(First10) leaves the layout's initial visibilities as
            // they are.
            state = State.First10;
            SearchForRobot();
            UpdateGUI();
#pragma warning restore 4014
        }

        /// <summary>
        /// Each panel has its own tvRobotHasStarted, whose layout text serves as a format string
        /// for the robot name. This must run before SearchForRobot and UpdateGUI, because both use
        /// these view fields.
        /// </summary>
        void InitGUI()
        {
            FindViewById<TextView>(Resource.Id.onb_header).Text = robotName;

            first10 = FindViewById<ViewGroup>(Resource.Id.first10);
            Format(first10.FindViewById<TextView>(Resource.Id.tvRobotHasStarted), robotName);
            first10.FindViewById<TextView>(Resource.Id.lblWifi).Text = wifiName;

            correctNetwork = FindViewById<ViewGroup>(Resource.Id.correctNetwork);
            Format(correctNetwork.FindViewById<TextView>(Resource.Id.tvRobotHasStarted), robotName);

            wrongNetwork = FindViewById<ViewGroup>(Resource.Id.wrongNetwork);
            Format(wrongNetwork.FindViewById<TextView>(Resource.Id.tvRobotHasStarted), robotName);
            wrongNetwork.FindViewById<TextView>(Resource.Id.lblWifi2).Text = wifiName;
            wrongNetwork.FindViewById(Resource.Id.button).Click += OpenNetworkSettings;
            // Kept so UpdateGUI can show the SSID the phone is actually on.
            lblCurrentWifi = wrongNetwork.FindViewById<TextView>(Resource.Id.lblWifi);

            takingLongTime = FindViewById<ViewGroup>(Resource.Id.takingLongTime);
            Format(takingLongTime.FindViewById<TextView>(Resource.Id.tvRobotHasStarted), robotName);

            noSSID = FindViewById<ViewGroup>(Resource.Id.noSSID);
            Format(noSSID.FindViewById<TextView>(Resource.Id.tvRobotHasStarted), robotName);
            noSSID.FindViewById<TextView>(Resource.Id.lblWifi).Text = wifiName;
            noSSID.FindViewById(Resource.Id.button).Click += OpenNetworkSettings;

            initializing = FindViewById<ViewGroup>(Resource.Id.initializing);
            Format(initializing.FindViewById<TextView>(Resource.Id.tvRobotHasStarted), robotName);

            FindViewById(Resource.Id.back).Click += (sender, e) => AreYouSureToQuit();

            OnBoardingHelper.ShowStepline(this, 7, 2);
            
            loadingIndicator = FindViewById(Resource.Id.spinner);
            // Tries to join the target Wi-Fi straight away; UpdateGUI repeats the attempt on every
            // tick where the phone has no SSID or a different one.
            UiHelper.TryConnectToWifi(this, wifiName, wifiPassword);
            

        }

        void Format(TextView textView, string data)
        {
            // The view's current text is the template; for example, "{0} is ready" with robotName
            // "Rex" becomes "Rex is ready".
            textView.Text = string.Format(textView.Text, data);
        }

        void SetState(State newState)
        {
            // The guard stops the 100 ms loop from rewriting all six visibilities on every tick.
            if (newState != state)
            {
                state = newState;
                first10.Visibility = state == State.First10 ? ViewStates.Visible : ViewStates.Gone;
                wrongNetwork.Visibility = state == State.WrongNetwork ? ViewStates.Visible : ViewStates.Gone;
                noSSID.Visibility = state == State.NoSSID ? ViewStates.Visible : ViewStates.Gone;
                takingLongTime.Visibility = state == State.TakingLongTime ? ViewStates.Visible : ViewStates.Gone;
                correctNetwork.Visibility = state == State.CorrectNetwork ? ViewStates.Visible : ViewStates.Gone;
                initializing.Visibility = state == State.Initializing ? ViewStates.Visible : ViewStates.Gone;
            }
        }

        async void UpdateGUI()
        {
            while (updateGUI)
            {
                Console.WriteLine("updateGUI");
                if (isActive)
                {
                    // Discovery takes precedence over every timer and network check; the elapsed
                    // time keeps growing but no longer affects the panel.
                    if (haveFoundRobot)
                    {
                        Analytics.TrackEvent("Onboarding: Found robot time ", new System.Collections.Generic.Dictionary<string, string>
                            {
                            { "Time", elapsedTimeSinceSearchStarted.ToString() },
                            });
                        Console.WriteLine("haveFoundRobot");
                        SetState(State.Initializing);
                    }
                    else if (elapsedTimeSinceSearchStarted < First10Length)
                    {
                        Console.WriteLine("First10Length");
                        SetState(State.First10);
                    }
                    else
                    {
                        // Network checks only start after First10Length, so a Wi-Fi switch still
                        // in progress during the first seconds is not flagged.
                        var currentWifi = GetCurrentSSID();
                        if (string.IsNullOrEmpty(currentWifi))
                        {
                            Console.WriteLine("currentWifi null");
                            SetState(State.NoSSID);
                            UiHelper.TryConnectToWifi(this, wifiName, wifiPassword);

                        }
                        else if (currentWifi != wifiName && currentWifi != "<unknown ssid>")
                        {
                            // Reached when the SSID differs from wifiName and is not the literal
                            // "<unknown ssid>"; that value instead falls through to the time
                            // checks, as if the phone were on the right network.
                            SetState(State.WrongNetwork);
                            lblCurrentWifi.Text = currentWifi;
                            Console.WriteLine("TryConnectToWifi");
                            UiHelper.TryConnectToWifi(this, wifiName, wifiPassword);

                        }
                        else if (elapsedTimeSinceSearchStarted > AbnormallyLongTime)
                        {
                            // For example, after 400 active ticks (40000 ms) on the right or
                            // unknown network with no robot found.
                            SetState(State.TakingLongTime);
                            // Hide progress wheel. Show "quit setup" button.
                            loadingIndicator.Visibility = ViewStates.Gone;
                        }
                        else
                        {
                            SetState(State.CorrectNetwork);
                        }

                    }

                    // Added after the panel is chosen, so the first tick sees 0.
                    elapsedTimeSinceSearchStarted += GUIUpdateInterval;
                }

                // The delay also runs while paused, so the loop keeps cycling without doing any
                // work until the activity resumes.
                await Task.Delay(GUIUpdateInterval);
            }
        }

        protected override void OnDestroy()
        {
            // Cancels a pending discovery; SearchForRobot treats a null result as an interruption
            // and finishes.
            stop?.TrySetResult(null);
            updateGUI = false;
            base.OnDestroy();
        }

        async Task<FoundRobot> FindRobot()
        {
            // stop.Task is the cancel signal, so stop must already be set.
            return await FindRobot2Helper.FindPhase2(robotId, stop.Task);
        }

        async void SearchForRobot()
        {
            // Also used as the retry callback for QuitOrTryAgain. Resetting the counter and the
            // found flag sends UpdateGUI back to the First10 panel for another 15000 ms.
            loadingIndicator.Visibility = ViewStates.Visible;
            elapsedTimeSinceSearchStarted = 0;
            haveFoundRobot = false;

            // Stop any old search
            stop?.TrySetResult(null);

            // Start new search
            stop = new TaskCompletionSource<object>();

            string robotID;
            IPAddress ipaddr;
            try
            {
                var robot = await FindRobot();

                if (robot == null)
                {
                    // Interrupted. Go back to where we came from
                    Finish();
                    return;
                }

                // Any phase other than SETUP_PHASE2 is treated as an already set-up robot; the
                // alert's callback quits setup.
                if (robot.GAR != OB.GAR.SETUP_PHASE2)
                {
                    AlertMessage.Show(this, Resource.String.Alert_Title_AlreadySetup, Resource.String.Alert_Text_AlreadySetup2, () =>
                    {
                        QuitSetup();
                    });
                    return;
                }

                robotID = robot.RobotID;
                ipaddr = robot.IPAdress;
            }
            catch (Exception e)
            {
                // Discovery failures are reported in the background and close this screen without
                // offering a retry, unlike failures after discovery.
                PlatformSpecific.Instance.RayGunClientSendInBackground(e, new List<string> { "SearchForRobot:FindRobot" });
                Finish();
                return;
            }

            // Only set once a phase-2 robot with an ID and address has been found; UpdateGUI then
            // switches to the Initializing panel.
            haveFoundRobot = true;

            // Connect to robot and add to account
            try
            {
                var robotClient = await RobotClient.Create(robotID, ipaddr, false);
                
                // Only Ok continues. Incompatible versions go to their own handler, which shows an
                // error and quits, and any other code goes to the try-again path.
                switch (robotClient.ResponseCode)
                {
                    case RobotClient.Response.IncompatibleProtocolVersions:
                        {
                            throw new IncompatibleProtocolVersionsException();
                        }
                    case RobotClient.Response.Ok:
                        {
                            // Good. Continue setup
                            break;
                        }
                    default:
                        throw new LocalizedException("ConnectToAPUnknownError");
                }

                await AddRobotToAccount(robotClient);
                {
                    // The next screen starts only after registration and the whole robot handshake
                    // have succeeded; Finish then removes this one from the back stack.
                    var intent = new Intent(this, typeof(Onb_4_FinalInstructionsActivity));
                    intent.PutExtra(ROBOT_NAME, robotName);
                    StartActivity(intent);
                }

                Finish();
            }
            catch (IncompatibleProtocolVersionsException e)
            {
                //visa meddelande och gå tillbaks
                loadingIndicator.Visibility = ViewStates.Gone;

                ShowErrorAndQuit(e);
            }
            catch (Exception e)
            {
                loadingIndicator.Visibility = ViewStates.Gone;
                // Skips the prompt when the activity is already closing, for example after the
                // user chose to quit.
                if (!IsFinishing)
                {
                    this.QuitOrTryAgain(e, SearchForRobot);
                }
            }
        }

        /// <summary>
        /// Order matters: the stored certificate is looked up for robotId, then the cloud issues a
        /// cookie, the robot signs it, and the account registration carries that signature and a
        /// freshly generated robot password. Only after that is the password sent to the robot,
        /// setup marked done and the client terminated. Any failure throws into SearchForRobot's
        /// general catch, which offers a retry.
        /// </summary>
        async Task AddRobotToAccount(RobotClient robotClient)
        {
            string CertificateRawDataBase64;
            // A missing certificate is reported as critical and aborts before any cloud call.
            if (!RobotClient.RemoteCertificatesRawData64.TryGetValue(robotId, out CertificateRawDataBase64))
            {
                var e = new UniqueException("Could not find certificate for RobotID");
                PlatformSpecific.Instance.RayGunClientSendInBackground(e, new List<string> { "no-cert", "critical-non-crash" });
                throw e;
            }
            string OriginalCookie = await Cloud.GenerateCookie();

            BratazoBinary ob_SignCookieResp = await robotClient.SendWithCallback(OB.SignCookieRequest(OriginalCookie), OBMinor.COOKIE_SIGN_RESPONSE);
            if (ob_SignCookieResp == null)
            {
                throw new LocalizedException("LostConnectionToRobot");
            }
            byte[] cookieSignature = null;
            // Extracts the signature bytes, which are sent base64-encoded in the account request.
            OB.SignCookieResponse(ob_SignCookieResp, out cookieSignature);
            string SignedCookieBase64 = Convert.ToBase64String(cookieSignature);
            string RobotPassword = RobotManager.GenerateNewRobotCloudPassword();
            var awr = new AccountWithRobotAndCookie
            {
                Email = SharedDataManager.Instance.Data.Email,
                AccountPassword = SharedDataManager.Instance.Data.AccountPassword,
                RobotName = robotName,
                RobotID = robotId,

                RobotPassword = RobotPassword,
                CertificateRawDataBase64 = CertificateRawDataBase64,
                OriginalCookie = OriginalCookie,
                SignedCookieBase64 = SignedCookieBase64,

                LocalRobotPassword = SharedDataManager.Instance.GetLocalRobotPassword(robotId)
            };
            await Cloud.AddRobotToAccount(awr);

            var ob_SetRobotPSW = OB.SetRobotCloudPasswordClearRequest(RobotPassword);
            if (await robotClient.SendWithCallback(ob_SetRobotPSW, OBMinor.SET_ROBOT_CLOUDPASSWORD_RESPONSE) == null)
            {
                throw new LocalizedException("ConnectionToRobotError");
            }

            var ob_CSD = OB.CompleteSetupDone();
            // A false result means the robot did not take the message.
            var reply = await robotClient.Send(ob_CSD);
            if (!reply)
            {
                throw new LocalizedException("LostConnectionToRobot");
            }

            await robotClient.Terminate();
            robotClient = null;

            // After the client is closed, the robot becomes the account's connected robot and the
            // robot manager is reinitialised.
            SharedDataManager.Instance.Data.ConnectToRobot(robotId);
            RobotManager.Instance.Init();
        }
        public override void OnBackPressed()
        {
            // Back is routed to the same quit confirmation as the on-screen back button.
            AreYouSureToQuit();
        }

    }
}
