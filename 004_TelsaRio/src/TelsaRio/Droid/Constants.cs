/*
 * Holds the listen connection string and hub name used to reach the notification hub.
 */
namespace TelsaRio.Droid
{
    public static class Constants
    {
        public const string ListenConnectionString = "Endpoint=sb://bratazo-notificationnamespace.example/;SharedAccessKeyName=DefaultListenSharedAccessSignature;SharedAccessKey=<your-shared-access-key>";
        public const string NotificationHubName = "bratazo-notificationhub";
    }
}
