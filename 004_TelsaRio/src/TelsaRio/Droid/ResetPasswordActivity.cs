/*
 * Screen for requesting a password reset email. It can be pre-filled from an "email" intent extra,
 * validates the address locally, calls the cloud while a loading indicator is shown, and closes
 * once the user confirms the success message.
 */
using System;
using Android.App;
using Android.OS;
using Android.Widget;
using Bratazo.Common;
using TelsaRio.Common.Common;

namespace TelsaRio.Droid
{
    [Activity(Label = "@string/ResetPassword_Title", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, Theme = "@style/BratazoUtilityTheme")]
    public class ResetPasswordActivity : ActivityWithBackbutton
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.ResetPassword);
            UiHelper.ConfigureGUI(this, FindViewById<Android.Views.ViewGroup>(Resource.Id.root_view));
            FindViewById<Button>(Resource.Id.buttonReset).Click += Handle_ClickReset;

            // Intent may be null, and so may the extra. The field is pre-filled only when the
            // value passes the same validation that the reset button applies.
            string email = Intent?.GetStringExtra("email");
            if (ValidateInputFields.IsValidEmail(email))
            {
                FindViewById<EditText>(Resource.Id.tbxEmail).Text = email;
            }
        }

        /// <summary>
        /// async void event handler, so every failure from the cloud call is caught here and shown
        /// as an alert rather than escaping.
        /// </summary>
        private async void Handle_ClickReset(object sender2, EventArgs e2)
        {
            EditText tbxEmail = FindViewById<EditText>(Resource.Id.tbxEmail);

            if (!ValidateInputFields.IsValidEmail(tbxEmail.Text))
            {
                AlertMessage.Show(this, Resource.String.ErrorMessageRegister, Resource.String.TextInputEmailFormatError, null);
                return;
            }

            try
            {
                // Disposing the loading handle hides the indicator before the success message
                // appears.
                using (AlertMessage.ShowLoadingDisposable(this))
                {
                    await TelsaRio.Common.Common.Model.Cloud.ResetPassword(tbxEmail.Text);
                }
                // The screen closes only after the user acknowledges the message. On error it
                // stays open so the address can be corrected.
                AlertMessage.Show(this, GetString(Resource.String.ResetPasswordPostTitle), string.Format(GetString(Resource.String.ResetPasswordPostMessage), tbxEmail.Text), () =>
                {
                    Finish();
                });
            }
            catch (Exception ex)
            {
                AlertMessage.ShowError(this, ex);
            }
        }
    }
}
