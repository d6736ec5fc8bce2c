/*
 * Handles a Firebase instance-ID token refresh by reading the new token, saving it in the app's
 * shared data, and then asking the cloud layer to register it and fetch push categories.
 */
using Android.App;
using Android.Content;
using Android.Util;
using Firebase.Iid;
using TelsaRio.Common.Common.Model;
using TelsaRio.Common.Functionallity;

namespace TelsaRio.Droid
{
    [Service]
    [IntentFilter(new[] { "com.google.firebase.INSTANCE_ID_EVENT" })]
    public class MyFirebaseIIDService : FirebaseInstanceIdService
    {
        const string TAG = "MyFirebaseIIDService";
        public override void OnTokenRefresh()
        {
            var refreshedToken = FirebaseInstanceId.Instance.Token;
            Log.Debug(TAG, "Refreshed token received");
            SendRegistrationToServer(refreshedToken);

            // The token is put into shared data before the two cloud calls run, so shared data
            // already holds the new token when they do.
            SharedDataManager.Instance.Data.NotificationToken = refreshedToken;
            Cloud.RegisterPushToken();
            Cloud.GetPushNotificationCategories();
        }

        void SendRegistrationToServer(string token)
        {
        }
    }
}
