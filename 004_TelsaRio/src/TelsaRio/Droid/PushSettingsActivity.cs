/*
 * Shows a notification-settings screen with one switch per stored push category, plus a status row
 * that reflects whether the system allows notifications for the app. The whole screen is rebuilt
 * from a fresh layout on creation and again on every resume. That way the enabled state and switch
 * availability follow any change the user made in system settings, and rows are never duplicated.
 * Toggling a switch updates the category in the stored shared-data object and sends that whole
 * object to the cloud.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Support.Design.Widget;
using Android.Support.V4.App;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Microsoft.AppCenter.Analytics;
using Bratazo.Common.PushNotifications;
using TelsaRio.Common.Common;
using TelsaRio.Common.Functionallity;
using System.Collections.Generic;

namespace TelsaRio.Droid
{
    [Activity(Label = "PushSettingsActivity", ScreenOrientation = ScreenOrientation.Portrait, Theme = "@style/BratazoAppCompat")]
    public class PushSettingsActivity : AppCompatActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            renderScreen();
        }

        private void renderScreen()
        {

            // Setting the layout again discards the views added by an earlier run, so the category
            // rows are not appended twice.
            SetContentView(Resource.Layout.PushSettings);

            LinearLayout parentLayout = FindViewById<LinearLayout>(Resource.Id.parentLinearLayout);
            LinearLayout errorLayout = FindViewById<LinearLayout>(Resource.Id.errorLayout);
            // This flag sets the status text and also enables or dims every category switch
            // further down.
            bool areNotificationsEnabled = NotificationManagerCompat.From(this).AreNotificationsEnabled();
            TextView tvNotificationError = FindViewById<TextView>(Resource.Id.tvNotificationError);
            if (areNotificationsEnabled)
            {
                tvNotificationError.Text = Language.Get("NotificationsEnabled");
            }
            else
            {
                tvNotificationError.Text = Language.Get("NotificationsDisabled");
            }

            ImageView pinkTree = (ImageView)FindViewById(Resource.Id.pinkTreeBackground);
            if (Util.IsTablet(this))
            {
                pinkTree.Visibility = ViewStates.Invisible;
            }

            // The app-notification-settings shortcut is hidden below Lollipop.
            if (Build.VERSION.SdkInt < BuildVersionCodes.Lollipop)
            {
                errorLayout.Visibility = ViewStates.Gone;
            }

            errorLayout.Click += delegate
            {
                try
                {
                    // The extras for old and new Android versions are all attached to one intent,
                    // so the same intent works on either.
                    Intent intent = new Intent("android.settings.APP_NOTIFICATION_SETTINGS");

                    //for Android 5-7
                    intent.PutExtra("app_package", PackageName);
                    intent.PutExtra("app_uid", ApplicationInfo.Uid);

                    // for Android 8 and above
                    intent.PutExtra("android.provider.extra.APP_PACKAGE", PackageName);

                    StartActivity(intent);
                }
                catch (System.Exception ex)
                {
                    AlertMessage.ShowError(this, ex);
                }
            };


            PersistPushNotificationCategories stored = SharedDataManager.Instance.Data.PushNotificationCategories;

            // When no categories are stored, the screen shows only the status row and the toolbar.
            if (stored != null)
            {
                foreach (GetPushNotificationCategoriesResponse.Item pushcategory in stored.PushNotification.Items)
                {
                    View child = View.Inflate(this, Resource.Layout.PushSettingsChildView, null);

                    TextView tvPushCategory = child.FindViewById<TextView>(Resource.Id.pushCategory);
                    tvPushCategory.Text = pushcategory.Name;

                    TextView tvPushDescription = child.FindViewById<TextView>(Resource.Id.pushCategoryDescription);
                    if (string.IsNullOrEmpty(pushcategory.Description))
                    {
                        tvPushDescription.Visibility = ViewStates.Gone;
                    }
                    else
                    {
                        tvPushDescription.Text = pushcategory.Description;
                    }


                    SwitchCompat swtValue = child.FindViewById<SwitchCompat>(Resource.Id.swtPushValue);

                    swtValue.Enabled = areNotificationsEnabled;
                    // Rows are dimmed to half opacity when the system blocks notifications,
                    // matching the disabled switch.
                    tvPushCategory.Alpha = areNotificationsEnabled ? 1.0f : 0.5f;
                    tvPushDescription.Alpha = areNotificationsEnabled ? 1.0f : 0.5f;

                    swtValue.Tag = pushcategory.Id;

                    swtValue.SetHighlightColor(Color.Gold);
                    // The initial checked state is set before the handler is attached, so drawing
                    // the screen does not trigger a cloud update.
                    if (pushcategory.Accept)
                    {
                        swtValue.Checked = true;
                    }

                    swtValue.CheckedChange += (sender, e) =>
                    {
                        // Changes the category object inside the stored shared-data instance, so
                        // the later save and the next rebuild both see the new value.
                        pushcategory.Accept = ((SwitchCompat)sender).Checked;

                        Analytics.TrackEvent("Pushsetting ", new Dictionary<string, string>
                        {
                            {pushcategory.Name,pushcategory.Accept.ToString() }
                        });

                        // The full stored set is sent, not just the changed category.
                        TelsaRio.Common.Common.Model.Cloud.SetPushNotificationCategories(stored);
                    };

                    parentLayout.AddView(child);
                }
            }

            var root = FindViewById<ViewGroup>(Resource.Id.mainContentView);
            UiHelper.ConfigureGUI(this, root);

            //App Bar
            CollapsingToolbarLayout ctl = FindViewById<CollapsingToolbarLayout>(Resource.Id.collapse_toolbar);
            Android.Support.V7.Widget.Toolbar abtoolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.action_bar);
            SetSupportActionBar(abtoolbar);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            SupportActionBar.SetHomeButtonEnabled(true);

            ctl.SetTitle(Language.Get("Notifications_Title"));
        }

        /// <summary>
        /// Running the rebuild here also runs it on first start, right after OnCreate, and
        /// refreshes the status after returning from system settings.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            renderScreen();
        }

        //this to know if it is back button or not
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // The toolbar's up arrow closes this screen and goes back.
            if (item.ItemId == Android.Resource.Id.Home)
            {
                this.Finish();
                return true;
            }
            return base.OnOptionsItemSelected(item);
        }
    }
}
