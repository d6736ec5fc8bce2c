/*
 * Holds the app-wide Application object and two small UI classes. The Application stores itself in
 * Instance and installs the Android PlatformSpecific implementation in its constructor. In
 * OnCreate it initializes the barcode scanner, then registers itself for activity lifecycle
 * callbacks. Those callbacks forward every pause and resume to AppEvents. They also count started
 * activities, so RobotManager is initialized when the first one starts and stopped when the last
 * one stops. ClickableSpanWithEvent forwards span clicks to a delegate, and TermsActivity renders
 * HTML text passed in through its launch intent.
 */
using System;
using System.Net.NetworkInformation;
using Android.App;
using Android.Content.PM;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Net;
using Android.OS;
using Android.Widget;
using TelsaRio.Common.Common;
using TelsaRio.Common.Functionallity;
using TelsaRio.Common.Services.Delta.Messages;
using TelsaRio.Common.InteractiveMaps;

namespace TelsaRio.Droid
{
    [Application]
    public class TelsaRioApplication : Application, Application.IActivityLifecycleCallbacks
    {
        /// <summary>
        /// Assigned in the constructor, so it is already set before OnCreate runs.
        /// </summary>
        public static TelsaRioApplication Instance { get; private set; }

        public TelsaRioApplication(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer)
        {
            Instance = this;

            PlatformSpecific.Instance = new PlatformAndroidSpecific();
        }

        

        public override void OnCreate()
        {


            System.Console.WriteLine("USER2ID: "+SharedDataManager.Instance.Data.User2ID);
            base.OnCreate();

            ZXing.Mobile.MobileBarcodeScanner.Initialize(this);

            // From here on every activity transition reaches the callbacks below.
            RegisterActivityLifecycleCallbacks(this);
        }

        public void OnActivityCreated(Activity activity, Bundle savedInstanceState)
        {
            Console.WriteLine("ALC+OnActivityCreated: " + activity);
        }

        public void OnActivityDestroyed(Activity activity)
        {
            Console.WriteLine("ALC+OnActivityDestroyed: " + activity);
        }

        public void OnActivityPaused(Activity activity)
        {
            Console.WriteLine("ALC+OnActivityPaused: " + activity);
            // Fires on every activity pause, including a switch between two activities, not only
            // when the whole app leaves the screen.
            AppEvents.Instance.DidEnterBackground();
        }

        public void OnActivityResumed(Activity activity)
        {
            Console.WriteLine("ALC+OnActivityResumed: " + activity);
            // Fires on every activity resume, so it is paired with the pause call above for each
            // activity switch.
            AppEvents.Instance.WillEnterForeground();
        }

        public void OnActivitySaveInstanceState(Activity activity, Bundle outState)
        {
            Console.WriteLine("ALC+OnActivitySaveInstanceState: " + activity);
        }

        public void OnActivityStarted(Activity activity)
        {
            Console.WriteLine("ALC+OnActivityStarted: " + activity);
            // The count goes up on start and down on stop, so during a switch it can briefly
            // reach 2; Init runs only on the first 0 to 1 change.
            ++activeActivities;

            if (activeActivities == 1)
            {
                RobotManager.Instance.Init();
            }
        }

        public void OnActivityStopped(Activity activity)
        {
            Console.WriteLine("ALC+OnActivityStopped: " + activity);
            // Stop runs when the count returns to 0; a later start brings it back to 1 and runs
            // Init again.
            --activeActivities;

            if (activeActivities == 0)
            {
                RobotManager.Instance.Stop();
            }
        }
        /// <summary>
        /// Number of started but not yet stopped activities; changed only in lifecycle callbacks,
        /// which Android delivers on the main thread.
        /// </summary>
        private int activeActivities;
    }

    public class ClickableSpanWithEvent : Android.Text.Style.ClickableSpan
    {
        /// <summary>
        /// Optional handler; a click with no handler attached does nothing.
        /// </summary>
        public Action<Android.Views.View> Click;

        public override void OnClick(Android.Views.View widget)
        {
            if (Click != null) { Click(widget); }
        }
    }

	[Activity(Label="@string/DataPrivacyTitle", Theme="@style/BratazoUtilityTheme", ScreenOrientation=ScreenOrientation.Portrait)]
	public class TermsActivity : ActivityWithBackbutton
	{
		string termsText = "";

		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);


            //SetBackgroundDrawable
            if (GetString(Resource.String.CompanyName) == "LANNEREL")
                ActionBar.SetBackgroundDrawable(new ColorDrawable(Resources.GetColor(Resource.Color.LannerelActionbar)));
            else
                ActionBar.SetBackgroundDrawable(new ColorDrawable(Resources.GetColor(Resource.Color.SytavioActionbar)));

            SetContentView(Resource.Layout.TermsActivity);

            // Expects the "termsText" extra written by NewIntent.
            termsText = Intent.Extras.GetString("termsText");

			// The extra is parsed as HTML, so markup in it is rendered rather than shown
			// literally.
			FindViewById<TextView>(Resource.Id.termstext).TextFormatted = Android.Text.Html.FromHtml(termsText);
		}

        /// <summary>
        /// Builds the launch intent that carries the HTML shown by OnCreate.
        /// </summary>
        public static Android.Content.Intent NewIntent(Android.Content.Context context, string termsText, bool showbuttons)
        {
            Android.Content.Intent intent = new Android.Content.Intent(context, typeof(TermsActivity));
            intent.PutExtra("termsText", termsText);
            return intent;
        }
	}
}
