// Stand-in of Android.Media, Android.Manifest and Android's own R (Android.Resource): only the
// members the app calls. Media plays nothing.
using System;
using Android.Views;

namespace Android.Media
{
    public class MediaPlayer : Java.Lang.Object
    {
        /// <summary>
        /// Never raised here, and CurrentPosition and Duration stay 0, while Android raises it when
        /// playback ends.
        /// </summary>
        public event EventHandler Completion;

        public int CurrentPosition => 0;
        public int Duration => 0;
        public bool IsPlaying { get; private set; }

        public void SetDataSource(Java.IO.FileDescriptor fd, long offset, long length) { }
        public void SetDisplay(ISurfaceHolder sh) { }
        public void Prepare() { }
        public void Start() { IsPlaying = true; }
        public void Stop() { IsPlaying = false; }
        public void SeekTo(int msec) { }
        public void Release() { IsPlaying = false; }

        public interface IOnPreparedListener
        {
            void OnPrepared(MediaPlayer mp);
        }
    }

    public enum RingtoneType { Notification = 2 }

    public static class RingtoneManager
    {
        public static Android.Net.Uri GetDefaultUri(RingtoneType type) => Android.Net.Uri.Parse("content://settings/system/notification_sound");
    }
}

namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string AccessCoarseLocation = "android.permission.ACCESS_COARSE_LOCATION";
            public const string AccessFineLocation = "android.permission.ACCESS_FINE_LOCATION";
            public const string Camera = "android.permission.CAMERA";
            public const string Flashlight = "android.permission.FLASHLIGHT";
        }
    }

    public static class Resource
    {
        public static class Id
        {
            public const int Home = 16908332;
        }

        public static class Layout
        {
            public const int SimpleListItem1 = 17367043;
            public const int SimpleSelectableListItem = 17367061;
        }
    }
}
