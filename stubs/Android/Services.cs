// Stand-ins of outside services the app uses beside Android: Firebase (push token and messages,
// which are what StandIn.Phone is given), ZXing.Mobile (the camera scanner, whose scan is the
// code StandIn.Phone is given; ZXing.Result and ZXing.BarcodeFormat are the real ZXing.Net) and
// Raygun (crash reports, which go nowhere). Only the members the app calls.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using StandIn;

namespace Firebase.Iid
{
    public class FirebaseInstanceId : Java.Lang.Object
    {
        public static FirebaseInstanceId Instance { get; } = new FirebaseInstanceId();
        public string Token => Phone.PushToken;
    }

    public class FirebaseInstanceIdService : Android.App.Service
    {
        public virtual void OnTokenRefresh() { }
    }
}

namespace Firebase.Messaging
{
    public class RemoteMessage : Java.Lang.Object
    {
        public RemoteMessage(string from, IDictionary<string, string> data)
        {
            From = from;
            Data = data;
        }

        public string From { get; }
        public IDictionary<string, string> Data { get; }
    }

    public class FirebaseMessagingService : Android.App.Service
    {
        public virtual void OnMessageReceived(RemoteMessage message) { }
    }
}

namespace ZXing.Mobile
{
    public class CameraResolution
    {
        public int Width { get; set; }
        public int Height { get; set; }
    }

    public class MobileBarcodeScanningOptions
    {
        public Func<List<CameraResolution>, CameraResolution> CameraResolutionSelector { get; set; }
        public List<ZXing.BarcodeFormat> PossibleFormats { get; set; } = new List<ZXing.BarcodeFormat>();
    }

    /// <summary>The camera sees the code the phone was given; with none the scan is cancelled (null).</summary>
    public class MobileBarcodeScanner
    {
        public bool UseCustomOverlay { get; set; }
        public Android.Views.View CustomOverlay { get; set; }

        public static void Initialize(Android.App.Application app) { }

        public Task<ZXing.Result> Scan(MobileBarcodeScanningOptions options)
        {
            var code = Phone.ScannedCode;
            return Task.FromResult(code == null ? null : new ZXing.Result(code, null, null, ZXing.BarcodeFormat.QR_CODE));
        }

        public void ToggleTorch() { }
    }

    public static class PlatformChecks
    {
        public static bool IsPermissionInManifest(Android.Content.Context context, string permission) => true;
        public static bool IsPermissionGranted(Android.Content.Context context, string permission) => true;
        public static bool RequestPermissions(Android.App.Activity activity, string[] permissions, int requestCode) => false;
    }
}

namespace Mindscape.Raygun4Net
{
    public class RaygunClient
    {
        public RaygunClient(string apiKey) { }

        public static RaygunClient Current { get; private set; }
        public string User { get; set; }
        public string ApplicationVersion { get; set; }

        public static void Attach(string apiKey)
        {
            Current = new RaygunClient(apiKey);
        }

        public void Send(Exception exception, IList<string> tags) { }
        public void SendInBackground(Exception exception, IList<string> tags) { }
    }
}
