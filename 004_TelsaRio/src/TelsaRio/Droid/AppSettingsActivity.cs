/*
 * Builds the app-level settings screen, wiring every row to an analytics event and then to another
 * activity, a shared setting or a confirmation dialog. Unit choice, notification access and
 * developer-only rows read their state from SharedDataManager.Instance.Data when the screen is
 * created, and the unit radio buttons write back to the same object. Logging out takes two steps:
 * Handle_Logout asks for confirmation, and Logout then returns a flagged result to the activity
 * that started this one and closes the screen.
 */
using System;
using System.Linq;
using System.Resources;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Bratazo.Common;
using Android.Graphics;
using Java.Util;
using TelsaRio.Common.Common;
using TelsaRio.Common.Common.Model;
using static TelsaRio.Common.Common.Model.Cloud;
using TelsaRio.Common.Functionallity;
using TelsaRio.Common.Services;
using Android.Support.V4.App;
using Microsoft.AppCenter.Analytics;

namespace TelsaRio.Droid
{
    [Activity(Label = "@string/AppSettings", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, Theme = "@style/BratazoUtilityTheme")]
    public class AppSettingsActivity : ActivityWithBackbutton
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.app_settings);
            ViewGroup rootView = FindViewById(Resource.Id.root_view) as ViewGroup;
            UiHelper.ConfigureGUI(this, rootView);

            var pInfo = PackageManager.GetPackageInfo(PackageName, 0);
            var version = pInfo.VersionName;
            // Single throws if no host, or more than one host, has this code. The " CE" suffix is
            // added only when the default cloud's description equals that host's description.
            if (CloudConnection.DefaultCloud == CloudConnection.Hosts.Single(host => host.Code == 131080u).Description)
            {
                version += " CE";
            }
            FindViewById<TextView>(Resource.Id.appVersion).Text = version;
            FindViewById<LinearLayout>(Resource.Id.notification_section).Visibility = ViewStates.Visible;
            // The row is dimmed to half opacity without a notification token, and the click
            // handler below ignores taps in that same case.
            FindViewById<LinearLayout>(Resource.Id.notification_wrapper).Alpha = string.IsNullOrEmpty(SharedDataManager.Instance.Data.NotificationToken) ? .5f : 1f;
            FindViewById(Resource.Id.notification_wrapper).Click += (sender, e) =>
            {
                if (!string.IsNullOrEmpty(SharedDataManager.Instance.Data.NotificationToken))
                {
                    Analytics.TrackEvent("Menusub:Notifications", null);
                    Intent intent = new Intent(this, typeof(PushSettingsActivity));
                    StartActivity(intent);
                }
            };

            // These two events report which unit is stored when the screen opens. Changes made
            // later through the radio buttons are not tracked.
            if (SharedDataManager.Instance.Data.UnitImperial)
            {
                Analytics.TrackEvent("Menusub:UnitImperial", null);
                FindViewById<RadioButton>(Resource.Id.radio_settings_imperial).Checked = true;
            }
            else
            {
                Analytics.TrackEvent("Menusub:UnitMetric", null);
                FindViewById<RadioButton>(Resource.Id.radio_settings_metric).Checked = true;
            }
            // Each radio button writes the shared setting directly on click, so the choice is
            // stored without any save step.
            FindViewById<RadioButton>(Resource.Id.radio_settings_metric).Click += (sender, e) =>
            {
                SharedDataManager.Instance.Data.UnitImperial = false;
            };

            FindViewById<RadioButton>(Resource.Id.radio_settings_imperial).Click += (sender, e) =>
            {
                SharedDataManager.Instance.Data.UnitImperial = true;
            };

            FindViewById<TextView>(Resource.Id.change_cloud_label).Text = CloudConnection.CurrentHost.Description;
            FindViewById<TextView>(Resource.Id.email).Text = SharedDataManager.Instance.Data.Email;

            // The delete button runs the logout confirmation, not an account deletion.
            FindViewById(Resource.Id.btn_settings_delete).Click += Handle_Logout;
            FindViewById(Resource.Id.btn_settings_change_password).Click += (sender, e) =>
            {
                Analytics.TrackEvent("Menusub:Change Password", null);
                Intent intent = new Intent(this, typeof(ChangePasswordActivity));
                StartActivity(intent);
            };

            FindViewById(Resource.Id.btn_settings_open_source).Click += (sender, e) =>
            {
				Analytics.TrackEvent("Menusub:Open source licenses", null);
                Intent intent = new Intent(this, typeof(OpensourceActivity));
                StartActivity(intent);
            };

            // Non-developers get the row set to Gone, so it cannot be tapped even though a click
            // handler is attached below.
            if (!SharedDataManager.Instance.Data.IsDeveloper)
            {
                FindViewById<LinearLayout>(Resource.Id.network_test_wrapper).Visibility = ViewStates.Gone;
            }
            FindViewById(Resource.Id.network_test_wrapper).Click += (sender, e) =>
            {
				Analytics.TrackEvent("Menusub:Network test", null);
                Intent intent = new Intent(this, typeof(NetworkTestActivity));
                StartActivity(intent);
            };

            FindViewById(Resource.Id.btn_data_privacy_statement).Click += (sender, e) =>
            {
				Analytics.TrackEvent("Menusub:Data privacy statement", null);
                // The two statement resources are joined, and newlines become <br> so that line
                // breaks survive when the text is rendered as HTML.
                string statement = GetString(Resource.String.StatementPolicyTCP) + GetString(Resource.String.StatementPolicyHeaderIntro);
                statement = statement.Replace("\n", "<br>");
                StartActivity(TermsActivity.NewIntent(this, statement, true));
            };

            FindViewById(Resource.Id.reset_password_wrapper).Click += (sender, e) =>
            {
                Analytics.TrackEvent("Menusub:Reset password", null);
                Intent intent = new Intent(this, typeof(ResetPasswordActivity));
                // The stored address is passed along, and ResetPasswordActivity fills it in only
                // if it passes email validation.
                intent.PutExtra("email", SharedDataManager.Instance.Data.Email);
                StartActivity(intent);
            };

            var wantsEmails = FindViewById<Switch>(Resource.Id.switch_advertising_mail);
            wantsEmails.Checked = Account.AcceptsAdvertisingMail;
            FindViewById(Resource.Id.switch_advertising_mail).Click += (sender, e) =>
            {
                try
                {
                    // The account property is set from the switch's new state, and the analytics
                    // event reads the property back afterwards. If the assignment throws, an error
                    // alert is shown and no event is sent.
                    Account.AcceptsAdvertisingMail = (sender as Switch).Checked;
                    if (Account.AcceptsAdvertisingMail)
                    {
						Analytics.TrackEvent("Menusub:AcceptsAdvertisingMail on", null);
                    }
                    else
                    {
						Analytics.TrackEvent("Menusub:AcceptsAdvertisingMail off", null);
                    }
                }
                catch (Exception ex)
                {
                    AlertMessage.ShowError(this, ex);
                }
            };
        }

        /// <summary>
        /// Asks for confirmation in a dialog that cannot be dismissed by tapping outside or
        /// pressing back, so the user must press either Logout or Cancel.
        /// </summary>
        private void Handle_Logout(object sender, EventArgs e)
        {
			Analytics.TrackEvent("Menusub:Logout", null);
            AlertDialog.Builder alert = new AlertDialog.Builder(this);
            alert.SetTitle(Resource.String.LeftMenuLogout);
            alert.SetMessage(Resource.String.LeftMenuAskLogout);
            alert.SetPositiveButton(Resource.String.LeftMenuLogout, delegate {
                alert.Dispose();
                Logout();
            });
            alert.SetNegativeButton(Resource.String.ButtonCancel, delegate {
                alert.Dispose();
            });
            alert.SetCancelable(false);
            alert.Show();
        }

        /// <summary>
        /// Hands back Result.Ok with a boolean "Logout" extra set to true, then finishes. Only an
        /// activity that started this one for a result can read the flag.
        /// </summary>
        void Logout()
        {
            Intent intent = new Intent();
            intent.PutExtra("Logout", true);
            SetResult(Result.Ok, intent);
            Finish();
        }
    }
}
