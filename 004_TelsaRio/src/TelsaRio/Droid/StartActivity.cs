/*
 * Serves as the launcher screen: it starts analytics and crash reporting, records the app version
 * and brand, shows the splash layout and then sends the user onward. A logged-in user is
 * registered for push notifications and sent to the messages screen or the dashboard, depending on
 * SharedState.ShowMessages; anyone else goes to sign-in. NoHistory is set and each route calls
 * Finish, so this activity is not kept in the back stack. OnActivityResult accepts data privacy
 * and opens the dashboard on an OK result, and otherwise returns to sign-in.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Support.V4.App;
using Android.Content;
using System;
using Mindscape.Raygun4Net;
using TelsaRio.Common.Common;
using TelsaRio.Common.CleaningSessions;
using System.Threading.Tasks;

namespace TelsaRio.Droid
{

    [Activity(Label = "@string/AppName", Name = "com.Sytavio.PUREi9", MainLauncher = true,
        NoHistory = true,
        ScreenOrientation = ScreenOrientation.Portrait,
        Theme = "@style/Theme.Splash")]
    [IntentFilter(new[] { Intent.ActionView }, Categories = new[] { Intent.CategoryDefault })]
    public class StartActivity : FragmentActivity
    {
        public const string HOCKEYAPP_APPID = "YOUR_HOCKEYAPP_APP_ID";
        protected override void OnCreate(Bundle savedInstanceState)
        {
            Java.Util.Locale ci = Resources.Configuration.Locale;

            base.OnCreate(savedInstanceState);
            Microsoft.AppCenter.AppCenter.Start("YOUR_APPCENTER_APP_SECRET", typeof(Microsoft.AppCenter.Analytics.Analytics), typeof(Microsoft.AppCenter.Crashes.Crashes));
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent("Start app " + Resource.String.AppBrand.ToString());
            RaygunClient.Attach("YOUR_RAYGUN_API_KEY");
            RaygunClient.Current.ApplicationVersion = this.PackageManager.GetPackageInfo(PackageName, 0).VersionName;

            // The brand flag is derived once from the AppBrand string and copied to the shared App
            // setting, so both places hold the same value.
            CleaningSessionsHandler.Instance.IsLANNEREL = String.Equals(GetString(Resource.String.AppBrand), "LANNEREL");
            TelsaRio.Common.Common.App.IsLANNEREL = CleaningSessionsHandler.Instance.IsLANNEREL;

            SetContentView(Resource.Layout.activity_start);

            InitAsync();
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            if (resultCode == Result.Ok)
            {
                Common.Common.Model.Cloud.Account.AcceptDataPrivacy();
                Intent dashboardMainIntent = new Intent(this, typeof(DashboardMainActivity));
                StartActivity(dashboardMainIntent);
                this.Finish();
            }
            else
            {
                Intent createSignInIntent = new Intent(this, typeof(CreateSignInActivity));
                // ClearTop with NewTask starts sign-in in a task and clears anything above an
                // existing instance of it; the no_anim transition hides the switch.
                createSignInIntent.SetFlags(ActivityFlags.ClearTop | ActivityFlags.NewTask);
                StartActivity(createSignInIntent);
                OverridePendingTransition(Resource.Animation.no_anim, Resource.Animation.no_anim);
                this.Finish();
            }
        }

        private async Task InitAsync()
        {
            // The robot manager and the stored account info are initialised first, before the
            // login check.
            Common.Functionallity.RobotManager.Instance.Init();
            Common.Common.Model.Cloud.Account.ReadInfo();
            if (Common.Functionallity.SharedDataManager.IsLoggedIn())
            {
                // Any failure while reading the stored email is ignored, so startup continues
                // without a user set on crash reports.
                try { RaygunClient.Current.User = Common.Functionallity.SharedDataManager.Instance.Data.Email; } catch { }
                Common.Common.Model.Cloud.RegisterPushToken();
                Common.Common.Model.Cloud.GetPushNotificationCategories();


                // For example, with ShowMessages true the user lands on MessageActivity instead of
                // the dashboard.
                Type classToLoad = SharedState.ShowMessages ? typeof(MessageActivity) : typeof(DashboardMainActivity);

                {
                    Intent dataLoadingIntent = new Intent(this, classToLoad);
                    dataLoadingIntent.SetFlags(ActivityFlags.ClearTop | ActivityFlags.NewTask);
                    StartActivity(dataLoadingIntent);
                    Finish();
                }
            }
            else
            {
                Intent createSignInIntent = new Intent(this, typeof(CreateSignInActivity));
                createSignInIntent.SetFlags(ActivityFlags.ClearTop | ActivityFlags.NewTask);
                StartActivity(createSignInIntent);
                OverridePendingTransition(Resource.Animation.no_anim, Resource.Animation.no_anim);
                this.Finish();
            }
        }
    }
}
