/*
 * Shows either a registration form or a sign-in form in one activity, picked by registerMode, and
 * rebuilds the whole screen through renderScreen each time the mode changes. Typed values are
 * copied from the controls into string fields before a switch, a terms visit or a save, so
 * renderScreen can refill the new layout and the bundle can restore them after recreation.
 * Registration checks its input locally and then calls Cloud.NewAccount, while sign-in calls
 * Cloud.Login and Cloud.CheckDeveloperAsync; when either succeeds, it opens DashboardMainActivity
 * and finishes. Errors are shown in the layout's inline error text through ShowAlert, which passes
 * its argument through Language.Get.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;
using Microsoft.AppCenter.Analytics;
using TelsaRio.Common.Common;
using TelsaRio.Common.Common.Model;
using System;
using System.Linq;
using TelsaRio.Common.Functionallity;
using static TelsaRio.Common.Common.Language;
using TelsaRio.Common.Services;

namespace TelsaRio.Droid
{
    [Activity(Label = "3Dvision", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, Theme = "@style/ThemeSignOn")]
    public class CreateSignInActivity : Activity
    {
        /// <summary>
        /// Selects which layout renderScreen inflates; it is true on a fresh launch and when the
        /// bundle has no "RegisterMode" key.
        /// </summary>
        bool registerMode;

        /// <summary>
        /// Buffered registration values: readControls fills them from the controls, RegisterButton
        /// writes them back into a rebuilt layout, and they are the values kept in the
        /// instance-state bundle.
        /// </summary>
        string emailReg = null;
        string emailConfirmReg = null;
        string passwordReg = null;
        bool marketEmail = false;

        /// <summary>
        /// Registration controls, assigned by RegisterButton each time the registration layout is
        /// built.
        /// </summary>
        TextView tbxEmailReg = null;
        TextView tbxEmailConfirmReg = null;
        TextView tbxPasswordReg = null;
        CheckBox checkBoxMarketEmail = null;

        /// <summary>
        /// Buffered sign-in values, copied from the controls when switching to registration and
        /// written back by SigninButton.
        /// </summary>
        string emailSign = null;
        string passwordSign = null;

        /// <summary>
        /// Sign-in controls, assigned by SigninButton each time the sign-in layout is built.
        /// </summary>
        TextView tbxEmailSign = null;
        TextView tbxPasswordSign = null;

        /// <summary>
        /// Saves the mode and the buffered fields rather than the live controls; the keys must
        /// match the ones readSaveInstance reads.
        /// </summary>
        protected override void OnSaveInstanceState(Bundle outState)
        {
            outState.PutBoolean("RegisterMode", registerMode);

            outState.PutString("EmailReg", emailReg);
            outState.PutString("EmailConfirmReg", emailConfirmReg);
            outState.PutString("PasswordReg", passwordReg);
            outState.PutBoolean("MarketEmail", marketEmail);

            outState.PutString("EmailSign", emailSign);
            outState.PutString("PasswordSign", passwordSign);

            base.OnSaveInstanceState(outState);
        }

        /// <summary>
        /// Android calls this after OnCreate, so it re-reads the same bundle into the fields
        /// without calling renderScreen again.
        /// </summary>
        protected override void OnRestoreInstanceState(Bundle state)
        {
            readSaveInstance(state);
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // A null bundle means a fresh start, so the registration form is shown first.
            if (savedInstanceState == null)
            {
                registerMode = true;
            }
            else
            {
                readSaveInstance(savedInstanceState);
            }

            renderScreen();
        }

        void readSaveInstance(Bundle savedInstanceState)
        {
            // The default of true keeps registration as the fallback mode when the key is missing.
            registerMode = savedInstanceState.GetBoolean("RegisterMode", true);

            emailReg = savedInstanceState.GetString("EmailReg");
            emailConfirmReg = savedInstanceState.GetString("EmailConfirmReg");
            passwordReg = savedInstanceState.GetString("PasswordReg");
            // With no default given, a missing key reads as false, which leaves the newsletter box
            // unchecked.
            marketEmail = savedInstanceState.GetBoolean("MarketEmail");

            emailSign = savedInstanceState.GetString("EmailSign");
            passwordSign = savedInstanceState.GetString("PasswordSign");
        }

        /// <summary>
        /// SetContentView replaces every view, so earlier control references and click handlers no
        /// longer apply; each call wires up the new layout and refills it from the buffered fields.
        /// </summary>
        void renderScreen()
        {
            if (registerMode)
            {
                SetContentView(Resource.Layout.auth_registration_panel);
            }
            else
            {
                SetContentView(Resource.Layout.auth_login_panel);
            }

            UiHelper.ConfigureGUI(this, FindViewById<ViewGroup>(Resource.Id.parent_view));

            //------------------------
            // Settings Button
            //------------------------
            var btnImSettings = FindViewById<ImageView>(Resource.Id.btnImSettings);
            // The settings button, which switches the cloud host, is only shown when the shared
            // data marks the user as a developer.
            if (SharedDataManager.Instance.Data.IsDeveloper)
                btnImSettings.Visibility = ViewStates.Visible;
            else
                btnImSettings.Visibility = ViewStates.Gone;
            btnImSettings.Click += ImSettings_Click;

            if (registerMode)
            {
                // Terms 
                FindViewById<TextView>(Resource.Id.textViewTermsAndCondition).Click += (sender, e) => {
                    try
                    {
                        // Buffers the registration entries before leaving, because
                        // OnActivityResult calls renderScreen on return and refills the form from
                        // the fields.
                        readControls();

                        // Joins two string resources and turns newlines into HTML line-break tags
                        // before passing the text to TermsActivity.
                        var text = GetString(Resource.String.Email) + GetString(Resource.String.Terms_and_Conditons);
                        text = text.Replace("\n", "<br>");

                        var intent = TermsActivity.NewIntent(this, text, true);

                        // Request code 0; OnActivityResult looks only at the result code and the
                        // current mode.
                        StartActivityForResult(intent, 0);
                    }
                    catch (Exception ex)
                    {
                        ExceptionToUserMessage(ex, out _, out string msg);

                        ShowAlert(msg);
                    }
                };

                //------------------------
                // Register Button
                //------------------------
                RegisterButton();

                // Switch to Sing in
                FindViewById<TextView>(Resource.Id.textViewRegisterToSingIn).Click += (b, c) => switchToSignIn();
            }
            else
            {
                //------------------------
                // Forgot password Button
                //------------------------
                FindViewById<TextView>(Resource.Id.textViewForgotPassword).Click += (b, c) =>
                {
                    // Carries the typed sign-in email to the reset screen, or an empty string if
                    // the view or its text is null.
                    var intent = new Intent(this, typeof(ResetPasswordActivity));
                    intent.PutExtra("email", FindViewById<TextView>(Resource.Id.textViewEmailAddressSign)?.Text ?? "");
                    StartActivity(intent);
                };

                //------------------------
                // Sign in Button
                //------------------------
                SigninButton();


                // Switch to Register
                FindViewById<TextView>(Resource.Id.textViewSinginToRegister).Click += (sender, e) =>
                {
                    // The sign-in text is copied into the fields first, because renderScreen
                    // discards these views and SigninButton later restores from the fields.
                    registerMode = true;
                    emailSign = tbxEmailSign.Text;
                    passwordSign = tbxPasswordSign.Text;

                    renderScreen();
                };
            }
        }

        /// <summary>
        /// The host list is shown by display name (Description), and a tap uses the same index to pick
        /// the address (Host). Both projections must keep the same order as Hosts.
        /// </summary>
        private void ImSettings_Click(object sender, EventArgs e)
        {
            // Declared before Show so the ItemClick lambda can capture it; it is assigned by the
            // Show call, before any list tap can happen.
            AlertDialog dialog = null;

            AlertDialog.Builder builder = new AlertDialog.Builder(this);
            var v = View.Inflate(this, Resource.Layout.settings_view, null);

            builder.SetView(v);
            builder.SetTitle("Change cloud");
            builder.SetCancelable(true);

            #region Find views 
            ListView lv = (ListView)v.FindViewById(Resource.Id.listView1);
            var textViewCurrent = (TextView)v.FindViewById(Resource.Id.textViewCurrent);
            #endregion

            textViewCurrent.Text = "Current:" + CloudConnection.CurrentHost.Description + ", " + CloudConnection.CurrentHost.Host;
            ArrayAdapter adapter = new ArrayAdapter(this, Android.Resource.Layout.SimpleSelectableListItem, CloudConnection.Hosts.Select(host => host.Description).ToArray());
            lv.Adapter = adapter;

            lv.ItemClick += (listviewsender, ex) => {
                // Maps the tapped position back to a host address, then disconnects the robot
                // manager's cloud connection after the host changes.
                CloudConnection.BaseUrlHost = CloudConnection.Hosts.Select(host => host.Host).ToArray()[ex.Position];
                RobotManager.Instance.DisconnectCloud();
                dialog.Dismiss();
                builder.Dispose();
            };

            builder.SetNegativeButton(Resources.GetString(Resource.String.Cancel), (b, c) =>
            {
                //Button Cancel click
                builder.Dispose();
            });

            dialog = builder.Show();
        }

        /// <summary>
        /// Buffers the registration entries before the layout is replaced, so switching back
        /// refills them.
        /// </summary>
        void switchToSignIn()
        {
            registerMode = false;
            readControls();
            renderScreen();
        }

        /// <summary>
        /// Reads only the registration controls, so it must run only after RegisterButton has
        /// assigned them; sign-in values are copied separately in the switch-to-register handler.
        /// </summary>
        void readControls()
        {
            emailReg = tbxEmailReg.Text;
            emailConfirmReg = tbxEmailConfirmReg.Text;
            passwordReg = tbxPasswordReg.Text;
            marketEmail = checkBoxMarketEmail.Checked;
        }

        private void SigninButton()
        {
            // The event is logged when the sign-in layout is built, not when the button is tapped.
            Analytics.TrackEvent("Signin");

            tbxEmailSign = FindViewById<TextView>(Resource.Id.textViewEmailAddressSign);
            // Writes a buffered value back only when it is non-empty, so a fresh layout keeps its
            // own default text otherwise.
            if (!string.IsNullOrEmpty(emailSign))
            {
                tbxEmailSign.Text = emailSign;
            }

            tbxPasswordSign = FindViewById<TextView>(Resource.Id.textViewPasswordSign);
            if (!string.IsNullOrEmpty(passwordSign))
            {
                tbxPasswordSign.Text = passwordSign;
            }

            var btnSignin = FindViewById<Button>(Resource.Id.btnSignin);
            btnSignin.Click += async (b, c) =>
            {
                // The checks run in order and the first failure stops submission; the string
                // passed is a language key.
                if (string.IsNullOrEmpty(tbxEmailSign.Text))
                {
                    ShowAlert("PleaseProvideEmail");
                    return;
                }
                if (string.IsNullOrEmpty(tbxPasswordSign.Text))
                {
                    ShowAlert("PleaseProvidePassword");
                    return;
                }

                FindViewById<TextView>(Resource.Id.textViewErrorMessage).Visibility = ViewStates.Gone;

                try
                {
                    // The loading indicator is disposed when the block ends, before navigation.
                    // The button stays disabled during both awaits and is re-enabled only in the
                    // catch, because success finishes the activity.
                    using (AlertMessage.ShowLoadingDisposable(this))
                    {
                        btnSignin.Enabled = false;

                        await Cloud.Login(tbxEmailSign.Text, tbxPasswordSign.Text);

                        await Cloud.CheckDeveloperAsync();

                        var acceptedPrivacy = Cloud.Account.AcceptsDataPrivacy;
                    }

                    var intent = new Intent(this, typeof(DashboardMainActivity));
                    StartActivity(intent);

                    // Register push token after login if a token is available
                    if (SharedDataManager.Instance.Data.NotificationToken != null)
                    {
                        // A push token is registered only if one was already stored in the shared
                        // data.
                        Cloud.RegisterPushToken();
                    }

                    Finish();
                }
                catch (Exception ex)
                {
                    ExceptionToUserMessage(ex, out _, out string msg);

                    btnSignin.Enabled = true;

                    ShowAlert(msg);
                }
            };
        }

        /// <summary>
        /// In sign-in mode, an OK result from TermsActivity records data-privacy acceptance and
        /// opens the dashboard. In registration mode, the result only leads to a rebuild.
        /// renderScreen runs in every case and refills the form from the buffered fields.
        /// </summary>
        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            if (!registerMode && (int)resultCode == (int)Result.Ok)
            {
                Cloud.Account.AcceptDataPrivacy();
                var intent = new Intent(this, typeof(DashboardMainActivity));
                StartActivity(intent);

                Finish();
            }

            renderScreen();
        }

        /// <summary>
        /// Rebuilds the registration controls from the buffered fields and attaches the submit
        /// handler, which validates the input before calling Cloud.
        /// </summary>
        void RegisterButton()
        {
            Analytics.TrackEvent("Register");

            tbxEmailReg = FindViewById<TextView>(Resource.Id.textViewEmailAddressReg);
            if (!string.IsNullOrEmpty(emailReg))
            {
                tbxEmailReg.Text = emailReg;
            }

            tbxEmailConfirmReg = FindViewById<TextView>(Resource.Id.textViewConfirmEmailAddressReg);
            if (!string.IsNullOrEmpty(emailConfirmReg))
            {
                tbxEmailConfirmReg.Text = emailConfirmReg;
            }

            tbxPasswordReg = FindViewById<TextView>(Resource.Id.textViewPasswordReg);
            if (!string.IsNullOrEmpty(passwordReg))
            {
                tbxPasswordReg.Text = passwordReg;
            }

            checkBoxMarketEmail = FindViewById<CheckBox>(Resource.Id.checkBoxSignUp);
            // Always assigned, unlike the text fields, so a false buffered value also unchecks the
            // box.
            checkBoxMarketEmail.Checked = marketEmail;

            FindViewById<Button>(Resource.Id.btnRegisterAccount).Click += async (sender, e) =>
            {
                if (string.IsNullOrEmpty(tbxEmailReg.Text))
                {
                    ShowAlert("PleaseProvideEmail");
                    return;
                }

                if (!tbxEmailReg.Text.IsValidEmail())
                {
                    ShowAlert("Validate/Email");
                    return;
                }

                if (string.IsNullOrEmpty(tbxPasswordReg.Text))
                {
                    ShowAlert("PleaseProvidePassword");
                    return;
                }

                if (!tbxPasswordReg.Text.IsValidPassword())
                {
                    ShowAlert("Validate/Password");
                    return;
                }

                if (!tbxEmailReg.Text.Equals(tbxEmailConfirmReg.Text))
                {
                    ShowAlert("EmailNoMatch");
                    return;
                }

                // Hides any earlier error before the request; ShowAlert makes it visible again on
                // failure.
                FindViewById<TextView>(Resource.Id.textViewErrorMessage).Visibility = ViewStates.Gone;

                try
                {
                    using (AlertMessage.ShowLoadingDisposable(this))
                    {
                        // Sends the current culture's native display name and its culture code,
                        // such as "en-US", with the new account.
                        await Cloud.NewAccount(tbxEmailReg.Text, tbxPasswordReg.Text, checkBoxMarketEmail.Checked, System.Threading.Thread.CurrentThread.CurrentCulture.NativeName, System.Threading.Thread.CurrentThread.CurrentCulture.Name, true);
                    }

                    var intent = new Intent(this, typeof(DashboardMainActivity));
                    StartActivity(intent);

                    Finish();
                }
                catch (Cloud.ResponseException ex) when (ex.StatusCode == System.Net.HttpStatusCode.Conflict)
                {
                    UiHelper.PresentCustomButton(this, GetString(Resource.String.EmailAlredyExists_Title), GetString(Resource.String.Email), GetString(Resource.String.EmailAlredyExists_OpenLogin), GetString(Resource.String.Cancel), delegate 
                    {
                        emailSign = tbxEmailReg.Text;
                        switchToSignIn();
                    }, null);

                    ShowAlert("GetSignupResponseText/EmailAlreadyExists");
                }
                catch (Exception ex)
                {
                    ExceptionToUserMessage(ex, out _, out string msg);

                    ShowAlert(msg);
                }
            };
        }

        /// <summary>
        /// Every message, whether a fixed key or exception text, goes through Language.Get before
        /// it is shown in the error view.
        /// </summary>
        void ShowAlert(string msgCode)
        {
            var msg = Language.Get(msgCode);
            var tbxErrorMessage = FindViewById<TextView>(Resource.Id.textViewErrorMessage);
            tbxErrorMessage.Visibility = ViewStates.Visible;
            tbxErrorMessage.Text = msg;
        }
    }
}
