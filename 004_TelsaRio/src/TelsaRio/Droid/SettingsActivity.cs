/*
 * Provides two small settings screens, one for changing the account password and one for renaming
 * the robot. Both wait for a tap on btnDone. They then run one async call while a loading
 * indicator shows, and report failures in an alert instead of letting them escape the async void
 * handler.
 */
using System;
using Android.OS;
using Android.Widget;
using Android.Views;
using Android.Graphics;
using Android.Content;
using TelsaRio.Common.Functionallity;

namespace TelsaRio.Droid
{
    [Android.App.Activity(Label = "@string/ChangePassword_Title", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, Theme = "@style/BratazoUtilityTheme")]
    public class ChangePasswordActivity : ActivityWithBackbutton
    {
        #region Android Functionality

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Set our view from the "ChangePasswordPage" layout resource
            SetContentView(Resource.Layout.ChangePasswordPage);

            UiHelper.ConfigureGUI(this, FindViewById<ViewGroup>(Resource.Id.RootContainer));

            FindViewById(Resource.Id.btnDone).Click += Handle_ClickDone;
        }

        /// <summary>
        /// Checks the input in a fixed order and stops at the first failure: a missing old
        /// password, then a new password in a bad format, then a confirmation that does not match.
        /// Only then does it contact the cloud.
        /// </summary>
        private async void Handle_ClickDone(object sender, EventArgs e)
        {
            string oldPassword = FindViewById<TextView>(Resource.Id.tbPassword).Text;
            string newPassword = FindViewById<TextView>(Resource.Id.tbNewPassword).Text;
            string confrimPassword = FindViewById<TextView>(Resource.Id.tbConfirm).Text;

            if (string.IsNullOrEmpty(oldPassword))
            {
                // An empty old password gets the same message as a password the server rejects.
                AlertMessage.Show(this, Resource.String.Change_Password_Failed_Title, Resource.String.Change_Password_WrongPassword);
                return;
            }

            if (!Common.Common.ValidateInputFields.IsValidPassword(newPassword))
            {
                AlertMessage.Show(this, Resource.String.Change_Password_Failed_Title, Resource.String.Change_Password_InvalidFormatt);
                return;
            }

            if (newPassword != confrimPassword)
            {
                AlertMessage.Show(this, Resource.String.Change_Password_Failed_Title, Resource.String.Change_Password_Unequal);
                return;
            }

            // Disposing d hides the loading indicator once the call and its alert, success or
            // failure, have been handled.
            using (var d = AlertMessage.ShowLoadingDisposable(this))
            {
                try
                {
                    await Common.Common.Model.Cloud.ChangePassword(oldPassword, newPassword);
                    // Finish is passed as the alert callback, so the screen closes only after the
                    // success message is dismissed.
                    AlertMessage.Show(this, Resource.String.Change_Password_Success_Title, Resource.String.Change_Password_Success, Finish);
                }
				catch (Common.Common.Model.Cloud.GlobalMessageException ex) when (ex.GMessage == Common.Common.Model.GMessage.WrongPassword)
				{
					AlertMessage.Show(this, Resource.String.Change_Password_Failed_Title, Resource.String.Change_Password_WrongPassword);
				}
                catch (Exception ex)
                {
					AlertMessage.ShowError(this, ex);
                }
            }
        }
        #endregion
    }

    [Android.App.Activity(Label = "@string/ChangeRobotName_Title", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, Theme = "@style/BratazoUtilityTheme")]
    public class ChangeRobotNameActivity : ActivityWithBackbutton
    {
        #region Android Functionality

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Set our view from the "ChangeRobotNamePage" layout resource
            SetContentView(Resource.Layout.ChangeRobotNamePage);

            UiHelper.ConfigureGUI(this, FindViewById<ViewGroup>(Resource.Id.RootContainer));

            FindViewById(Resource.Id.btnDone).Click += Handle_ClickDone;

            // Prefills the field with the current robot name, so tapping Done without editing
            // resubmits the same name.
            FindViewById<TextView>(Resource.Id.tbRobotName).Text = RobotManager.Instance.Scope.RobotName;
        }

        private async void Handle_ClickDone(object sender, EventArgs e)
        {
            try
            {
                // The loading indicator is disposed before either Finish or the error alert runs.
                using (var d = AlertMessage.ShowLoadingDisposable(this))
                {
                    await RobotManager.Instance.ChangeNameThrows(FindViewById<TextView>(Resource.Id.tbRobotName).Text);
                }
                // Reached only if the rename call returns without throwing. On failure the screen
                // stays open with the typed name.
                Finish();
            }
            catch (Exception ex)
            {
				AlertMessage.ShowError(this, ex);
            }
        }
        #endregion
    }
}
