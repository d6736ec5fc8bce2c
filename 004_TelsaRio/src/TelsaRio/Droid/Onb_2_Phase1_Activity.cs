/*
 * Runs the first phase of robot setup as one activity with three screens, swapped by
 * SetContentView: naming the robot, picking a home Wi-Fi network and entering its password.
 * OnCreate shows the name screen at once and starts the robot connection in Init. Each Show method
 * records the current State, which OnBackPressed reads to step one screen back. ConfirmWifiClicked
 * sends the credentials, clears the process network binding and passes the model's values to the
 * searching activity as intent extras.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;
using Microsoft.AppCenter.Analytics;
using TelsaRio.Common.Functionallity;
using TelsaRio.Common.Services;

namespace TelsaRio.Droid
{
    [Activity(Label = "3Dvision", Theme = "@style/BratazoOnboardingTheme", ScreenOrientation = ScreenOrientation.Portrait)]
    public class Onb_2_Phase1_Activity : OnboardingBaseActivity
    {
        /// <summary>
        /// Which of the three screens is showing. Each Show method sets it before inflating its
        /// layout, so back navigation matches the screen.
        /// </summary>
        private enum State
        {
            NameRobot,
            ChooseNetwork,
            ConfirmNetwork
        }

        private State state = State.NameRobot;
        private readonly OnboardingPhase1Model model = new OnboardingPhase1Model();
        /// <summary>
        /// The chosen SSID and the last password that passed validation. They survive screen
        /// switches, so returning to the confirm screen fills in the earlier values.
        /// </summary>
        private string wifiName;
        private string wifiPassword;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Analytics.TrackEvent("Onboarding:Step4 Name robot");
            ShowNameRobotScreen();

            // Not awaited, so OnCreate returns while the connection to the robot is still in
            // progress.
            Init();
        }

        /// <summary>
        /// Connects to the robot using the id and IP address passed in by the previous activity,
        /// with a loading display during the call. Returns true on success. On failure it shows a
        /// Try again / Quit dialog and returns false at once, before the user answers; retry calls
        /// Init again.
        /// </summary>
        private async Task<bool> Init()
        {
            string robotId = Intent.GetStringExtra(ROBOT_ID);
            string ipAddr = Intent.GetStringExtra(IP_ADDR);

            try
            {
                // The using block ends the loading display before the catch runs, even when the
                // connection throws.
                using (AlertMessage.ShowLoadingDisposable(this))
                {
                    await model.ConnectToRobotPhase1(robotId, ipAddr);
                }
                return true;
            }
            catch (Exception e)
            {
                ShowErrorTryAgainOrQuit(e, async () =>
                    {
                        await Init();
                    });
                return false;
            }
        }

		protected override void OnDestroy()
		{
			model.Dispose();
			base.OnDestroy();
		}

        public override void OnBackPressed()
        {
            // Confirm goes back to the network list, and the network list goes back to the name
            // screen. From the name screen, back asks whether to quit setup.
            if (state == State.NameRobot)
            {
                AreYouSureToQuit();
            }
            else if (state == State.ConfirmNetwork)
            {
                ShowWIFIScreen();
            }
            else if (state == State.ChooseNetwork)
            {
                ShowNameRobotScreen();
            }
        }

        /// <summary>
        /// Sends the trimmed name to the model and moves on to the network list only on success. On
        /// failure, retry first reconnects with Init and repeats naming only if that returned true.
        /// If the reconnect fails, Init shows its own dialog instead.
        /// </summary>
        private async void NameRobot()
        {
            try
            {
                using (AlertMessage.ShowLoadingDisposable(this))
                {
                    string name = FindViewById<EditText>(Resource.Id.NameInput).Text.Trim();
                    await model.SetRobotName(name);
                }
                ShowWIFIScreen();
            }
            catch (Exception e)
            {
                ShowErrorTryAgainOrQuit(e, async () =>
                    {
                        if (await Init())
                            NameRobot();
                    });
            }
        }

        private void ShowNameRobotScreen()
        {
            state = State.NameRobot;

            // Each call inflates a fresh layout, so the views and click handlers below are new and
            // are not stacked on those of earlier screens.
            SetContentView(Resource.Layout.Onb_2_Phase0_setNameOfRobot);

            FindViewById<TextView>(Resource.Id.Title).Typeface = tfbold;

            EditText nameField = FindViewById<EditText>(Resource.Id.NameInput);
            nameField.Typeface = tf;
            // Refills the field with the model's stored name, so coming back from the network list
            // shows the name entered before.
            nameField.Text = model.RobotName;

            FindViewById<TextView>(Resource.Id.Description).Typeface = tf;

            FindViewById<TextView>(Resource.Id.textview123).Typeface = tfbold;
            Button cancel = FindViewById<Button>(Resource.Id.CancelButton);
            cancel.Typeface = tfbold;
            cancel.Click += (sender, e) =>
            {
                AreYouSureToQuit();
            };
            Button next = FindViewById<Button>(Resource.Id.NextButton);
            next.Typeface = tfbold;
            next.Click += (sender, e) =>
            {
                string name = nameField.Text.Trim();
                // Accepts 1 to 15 characters after trimming. "  Rex  " becomes "Rex" (3) and
                // passes; an all-space entry (0) or a 16-character name gets the error message.
                if (name.Length > 0 && name.Length < 16)
                    NameRobot();
                else
                    AlertMessage.Show(this, Resources.GetString(Resource.String.Onboarding_IncorrectName_Title), string.Format(Resources.GetString(Resource.String.Onboarding_IncorrectName_Body), ""));
            };

            OnBoardingHelper.ShowStepline(this, 4, 5);
        }

        private void ShowWIFIScreen()
        {
            Analytics.TrackEvent("Onboarding:Step5 Your Wifi");

            state = State.ChooseNetwork;

            SetContentView(Resource.Layout.Onb_2_Phase0_chooseNetwork);

            TextView titlewifiNetwork = FindViewById<TextView>(Resource.Id.titlewifiNetwork);
            titlewifiNetwork.Typeface = tfbold;
            titlewifiNetwork.Text = model.RobotName;
            FindViewById<TextView>(Resource.Id.textview123).Typeface = tfbold;
            FindViewById<TextView>(Resource.Id.Description).Typeface = tf;

            var listView = FindViewById<ListView>(Resource.Id.listvieww);
            // The adapter wraps the shared tableItems list. The list is refilled below, then
            // NotifyDataSetChanged is called because the list changed after the adapter was built.
            var adapter = new WiFiAdapter(this, tableItems);
            listView.Adapter = adapter;
            listView.ItemClick += OnListItemClick;

            //UpdateAdapter
            tableItems.Clear();
            // One row per network held by the model, each converted to its display name with
            // BratazoBinary.BytesToString.
            foreach (var item in model.networks)
            {
                tableItems.Add(new TableItem()
                {
                    Heading = BratazoBinary.BytesToString(item)
                });
            }
            adapter.NotifyDataSetChanged();

            Button back = FindViewById<Button>(Resource.Id.BackButton);
            back.Typeface = tfbold;
            back.Click += (sender, e) =>
            {
                ShowNameRobotScreen();
            };


            OnBoardingHelper.ShowStepline(this, 5, 4);
        }

        private void ShowConfirmWIFIScreen()
        {
            Analytics.TrackEvent("Onboarding:Step6 Connect to Wifi");
            state = State.ConfirmNetwork;

            SetContentView(Resource.Layout.Onb_2_Phase0_ConfirmNetwork);

            TextView titlewifiNetwork = FindViewById<TextView>(Resource.Id.titlewifiNetwork);
            titlewifiNetwork.Typeface = tfbold;
            titlewifiNetwork.Text = model.RobotName;
            FindViewById<TextView>(Resource.Id.textview123).Typeface = tfbold;
            FindViewById<TextView>(Resource.Id.Description).Typeface = tf;

            LinearLayout layoutWifiCredentials = FindViewById<LinearLayout>(Resource.Id.layoutWifiCredentials);
            TextView textviewWifi = FindViewById<TextView>(Resource.Id.textViewWifi);
            textviewWifi.Typeface = tf;
            // wifiName was set by OnListItemClick from the tapped row. wifiPassword holds nothing
            // until a password first passes validation in ConfirmWifiClicked.
            textviewWifi.Text = wifiName;
            var editTextWifiPW = FindViewById<EditText>(Resource.Id.editTextWifiPW);
            editTextWifiPW.Typeface = tf;
            editTextWifiPW.Text = wifiPassword;

            var passwordicon = FindViewById<ImageView>(Resource.Id.passwordicon);
            passwordicon.Click += delegate
            {
                Analytics.TrackEvent("Onboarding:Step6 Hide password");
                // Changing InputType can reset the cursor, so the position is saved here and
                // restored after the switch.
                int selection = editTextWifiPW.SelectionStart;
                // The visible-password variation includes the URI bit and the plain password
                // variation does not. So this test is true while the password is shown, and this
                // branch masks it.
                if (editTextWifiPW.InputType.HasFlag(InputTypes.TextVariationUri))
                {
                    editTextWifiPW.InputType = InputTypes.ClassText | InputTypes.TextVariationPassword;
                    passwordicon.SetImageResource(Resource.Drawable.Pass_icon_dark);

                }
                else
                {
                    editTextWifiPW.InputType = InputTypes.ClassText | InputTypes.TextVariationVisiblePassword;
                    passwordicon.SetImageResource(Resource.Drawable.Pass_icon_active);

                }
                editTextWifiPW.SetSelection(selection);
            };

            Button back = FindViewById<Button>(Resource.Id.BackButton);
            back.Typeface = tfbold;
            back.Click += (sender, e) =>
            {
                Analytics.TrackEvent("Onboarding:Step6 Back");
                ShowWIFIScreen();
            };

            Button next = FindViewById<Button>(Resource.Id.NextButton);
            next.Typeface = tfbold;
            next.Click += ConfirmWifiClicked;

            OnBoardingHelper.ShowStepline(this, 6, 3);
            Util.ShowKeyboard(editTextWifiPW);
        }

        /// <summary>
        /// Validates the entered password, stores it and has the model confirm the home network. On
        /// success it clears the process network binding and starts the searching activity with
        /// values read back from the model. It then finishes, so back cannot return here. A failure
        /// offers no retry: the error dialog ends setup.
        /// </summary>
        private async void ConfirmWifiClicked(object sender, EventArgs e)
        {
            string password = FindViewById<EditText>(Resource.Id.editTextWifiPW).Text;
            if (HelperFunctions.ValidateHomeWifiPassword(password))
            {
                wifiPassword = password;
                try
                {	
                    using (AlertMessage.ShowLoadingDisposable(this))
                    {
                        await model.ConfirmSetHomeWIFI(wifiName, wifiPassword);
                    }
                    UnbindWifiNetwork();
                    
                    //start next activity
                    Intent intent = new Intent(this, typeof(Onb_3_SearchingForRobotActivity));
                    intent.PutExtra(ROBOT_ID, model.RobotId);
                    intent.PutExtra(ROBOT_NAME, model.RobotName);
                    intent.PutExtra(WIFI_NAME, model.WifiName);
                    intent.PutExtra(WIFI_PASSWORD, model.WifiPassword);
                    StartActivity(intent);
                    this.Finish();
                }
                catch (Exception ex)
                {
                    ShowErrorAndQuit(ex);
                }
            }
            else
                AlertMessage.Show(this, Resource.String.PasswordWifiValidation_Title, Resource.String.PasswordWifiValidation_Body);

        }

        /// <summary>
        /// Rows of the network list. OnListItemClick indexes it by the tapped position, so it must
        /// stay in the adapter's row order.
        /// </summary>
        List<TableItem> tableItems = new List<TableItem>();

        protected void OnListItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            wifiName = tableItems[e.Position].Heading;

            ShowConfirmWIFIScreen();
        }
    }
}
