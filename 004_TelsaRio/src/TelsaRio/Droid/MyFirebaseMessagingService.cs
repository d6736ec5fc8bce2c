/*
 * Turns incoming Firebase data messages into a single system notification that opens the start
 * screen with the message payload attached. The title, body and message entries are read from the
 * payload, and the message entry takes over when present. The result is handed to the sending step
 * along with the full payload. That step copies the payload into the launch intent, logs an
 * analytics event, sets up the notification channel on Android 8 and later, and posts the
 * notification.
 */
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.Media;
using Android.OS;
using Android.Support.V4.App;
using Android.Util;
using Firebase.Messaging;
using TelsaRio.Common.Common;
using Microsoft.AppCenter.Analytics;

namespace TelsaRio.Droid
{
    [Service]
	[IntentFilter (new[] { "com.google.firebase.MESSAGING_EVENT" })]
    public class MyFirebaseMessagingService : FirebaseMessagingService
    {
        /// <summary>
        /// Notification category used in app to route click to desired screen.
        /// </summary>
        public const string CLICKS_CHANNEL = "com.xamarin.myapp.clicks";
        // Tag used for every debug log line this service writes.
        const string TAG = "MyFirebaseMsgService";

        public override void OnMessageReceived(RemoteMessage data)
        {
            Log.Debug(TAG, "From: " + data.From);
            Log.Debug(TAG, "Notification Message:" + data.Data.ToString());

            // These start as empty strings so that missing payload keys leave empty text rather
            // than null.
            string title = "";
            string body = "";
            string messageValue = "";

            // Android Notification via Web API "data" container 

            if (data.Data.ContainsKey("title"))
            {
                title = data.Data["title"];
            }
            if (data.Data.ContainsKey("body"))
            {
                body = data.Data["body"];
            }
            if (data.Data.ContainsKey("message"))
            {
                messageValue = data.Data["message"];
            }
            // Worked case: a payload of {message: "Hi", title: "T"} ends with title "Hi" and body
            // "", because a non-empty message replaces whatever title and body were read.
            if (messageValue.Length > 0)
            {
                // Due to the format of a google test message, this is the format we need to read it as.
                title = messageValue;
                body = "";
            }
            SendNotification(title, body, data.Data);
        }

        // Builds the launch intent and notification from the already-chosen title and body, and
        // from the raw payload that becomes intent extras.
        void SendNotification(string titel, string body, IDictionary<string, string> data)
        {
            var intent = new Intent(this, typeof(StartActivity));
            intent.AddFlags(ActivityFlags.ClearTop);
            // Every payload entry becomes a string extra, so the start screen can read the same
            // keys the push carried.
            foreach (var key in data.Keys)
            {
                intent.PutExtra(key, data[key]);
            }

            // Request code 0 with UpdateCurrent gives each new notification's intent the new
            // payload in place of the previous one, and OneShot lets it be fired once.
            var pendingIntent = PendingIntent.GetActivity(this, 0, intent, PendingIntentFlags.OneShot | PendingIntentFlags.UpdateCurrent);

            // The event records one pair, with the title as key and the body as value.
            Analytics.TrackEvent("Push Received", new Dictionary<string, string>
            {
                {titel,body }
            });

            var notificationManager = (NotificationManager)GetSystemService(Context.NotificationService);

            // The builder names CLICKS_CHANNEL. On Android 8 and later, that channel must exist
            // before Notify for the notification to show.
            var notificationBuilder = new NotificationCompat.Builder(this, CLICKS_CHANNEL)
                .SetSmallIcon(Resource.Mipmap.Icon)
                .SetContentTitle(titel)
                .SetContentText(body)
                .SetAutoCancel(true)
                .SetStyle(new NotificationCompat.BigTextStyle().BigText(body))
                .SetPriority(NotificationCompat.PriorityMax)
                .SetSound(RingtoneManager.GetDefaultUri(RingtoneType.Notification))
                .SetContentIntent(pendingIntent);


            // The large launcher icon is only set on Lollipop and newer.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
            {
                notificationBuilder.SetLargeIcon(Android.Graphics.BitmapFactory.DecodeResource(Resources, Resource.Mipmap.ic_launcher));
            }
            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
            {
                // Creating a channel with an id that already exists does not create a second one,
                // so it is harmless to run this on every message.
                var clicksChannel = new NotificationChannel(CLICKS_CHANNEL, "Main", NotificationImportance.High);
                clicksChannel.EnableLights(true);
                clicksChannel.LockscreenVisibility = NotificationVisibility.Public;
                notificationManager.CreateNotificationChannel(clicksChannel);
            }

            // Notification id 0 is fixed, so each new push replaces the one currently shown
            // instead of stacking.
            notificationManager.Notify(0, notificationBuilder.Build());
        }
    }
}
