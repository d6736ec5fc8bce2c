/*
 * Base for the onboarding activities. It loads the two typefaces in OnCreate and defines the
 * intent extra keys passed between onboarding steps. It also provides the dialogs used for errors,
 * retries and quitting, and every quit path ends in QuitSetup. It can also read the current Wi-Fi
 * SSID and remove any process-wide network binding.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Net;
using Android.Net.Wifi;
using Android.OS;
using Microsoft.AppCenter.Analytics;
using TelsaRio.Common.Common;
using TelsaRio.Common.Functionallity;

namespace TelsaRio.Droid
{
	public abstract class OnboardingBaseActivity : Activity
    {
        /// <summary>
        /// Intent extra keys. The sending and receiving activities must use the same constant for a
        /// value to arrive.
        /// </summary>
        public const string ROBOT_ID = "robotid";
        public const string IP_ADDR = "ipaddr";
        public const string ROBOT_NAME = "robotname";
        public const string WIFI_NAME = "wifiname";
        public const string WIFI_PASSWORD = "wifipassword";

        /// <summary>
        /// Set in OnCreate from FontHelper, so subclasses can use them only after calling
        /// base.OnCreate.
        /// </summary>
        public Typeface tf;
        public Typeface tfbold;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            tf = FontHelper.GetFontRegular(this.Assets);
            tfbold = FontHelper.GetFontSemiBold(this.Assets);
        }

        /// <summary>
        /// Prompts a dialog with title and text and two actions: Try again and Quit
        /// </summary>
        protected void ShowErrorTryAgainOrQuit(Exception e, Action tryAgain)
        {
            string title;
            string body;
            TelsaRio.Common.Common.Language.ExceptionToUserMessage(e, out title, out body);
            AlertDialog.Builder builder = new AlertDialog.Builder(this);
            builder.SetTitle(title);
            builder.SetMessage(body);
            builder.SetPositiveButton(Resources.GetString(Resource.String.Button_Try_again), delegate
            {
                builder.Dispose();
                tryAgain();
            });
            builder.SetNeutralButton(Resources.GetString(Resource.String.Button_Quit), delegate
            {
                builder.Dispose();
                QuitSetup();
            });
            // Not cancelable, so the user must choose Try again or Quit; back or a touch outside
            // does not dismiss it.
            builder.SetCancelable(false);
            builder.Show();
        }

        /// <summary>
        /// Shows message and sets ok button to quit
        /// </summary>
        protected void ShowErrorAndQuit(Exception e)
        {
            Analytics.TrackEvent("Onboarding: Error");
            Console.WriteLine(e);
            AlertMessage.ShowError(this, e, () => QuitSetup());
        }

        protected string GetCurrentSSID()
        {
            WifiManager wifiMgr = (WifiManager)GetSystemService(WifiService);
            WifiInfo info = wifiMgr.ConnectionInfo;
            // NetworkId is -1 when the phone is on no network, so null is returned then.
            if (info.NetworkId > -1)
            {
                // Android reports the SSID wrapped in double quotes; removing every quote turns
                // "\"Home\"" into Home.
                return info.SSID.Replace("\"", "");
            }
            return null;
        }

        protected void AreYouSureToQuit()
        {
            AlertDialog.Builder builder = new AlertDialog.Builder(this);
            builder.SetTitle(Resources.GetString(Resource.String.Onboarding_AreYouSureTitle));
            builder.SetMessage(Resources.GetString(Resource.String.Onboarding_AreYouSure));
            builder.SetPositiveButton(Resources.GetString(Resource.String.Button_Yes), delegate
            {
                Analytics.TrackEvent("Onboarding: Quit");
                builder.Dispose();
                QuitSetup();
            });
            builder.SetNegativeButton(Resources.GetString(Resource.String.Button_No), delegate
            {
                builder.Dispose();
            });
            // Cancelable, so back or a touch outside acts like No and leaves the user on the
            // current screen.
            builder.SetCancelable(true);
            builder.Show();
        }

        /// <summary>
        /// Virtual, so a subclass can replace the exit path.
        /// </summary>
        protected virtual void QuitSetup()
        {
            Analytics.TrackEvent("Onboarding: Quit");
            Intent intent = new Intent(Application.Context, typeof(DashboardMainActivity));
            // ClearTask together with NewTask makes the dashboard the only activity in a new task,
            // so back cannot reach the onboarding screens afterwards.
            intent.SetFlags(ActivityFlags.ClearTop | ActivityFlags.ClearTask | ActivityFlags.NewTask);
            StartActivity(intent);
            this.Finish();
        }

        /// <summary>
        /// Gives the same choice as ShowErrorTryAgainOrQuit, but goes through the string overload,
        /// which also tracks a "Try again" event before retrying.
        /// </summary>
        protected void QuitOrTryAgain(Exception e, Action onTryAgain)
        {
            string title;
            string body;
            TelsaRio.Common.Common.Language.ExceptionToUserMessage(e, out title, out body);
            QuitOrTryAgain(title, body, onTryAgain);
        }

        protected void QuitOrTryAgain(string title, string body, Action onTryAgain)
        {

            AlertDialog.Builder builder = new AlertDialog.Builder(this);
            builder.SetTitle(title);
            builder.SetMessage(body);
            builder.SetPositiveButton(Resources.GetString(Resource.String.Button_Try_again), delegate
            {
                builder.Dispose();
                Analytics.TrackEvent("Onboarding: Try again");
                onTryAgain();
            });
            builder.SetNeutralButton(Resources.GetString(Resource.String.Button_Quit), delegate
            {
                builder.Dispose();
                QuitSetup();
            });
            builder.SetCancelable(false);
            builder.Show();
        }

        /// <summary>
        /// Removes any binding of this process to a specific network, so later traffic uses the
        /// system default again. API 23 and above uses BindProcessToNetwork, API 21 and 22 use the
        /// older static SetProcessDefaultNetwork, and older versions do nothing.
        /// </summary>
        protected void UnbindWifiNetwork()
        {
            try
            {
                if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
                {
                    Console.WriteLine("UNBIND for SdkInt: " + Build.VERSION.SdkInt.ToString());
                    ConnectivityManager connectivityManager = (ConnectivityManager)GetSystemService(ConnectivityService);
                        if (Build.VERSION.SdkInt >= BuildVersionCodes.M)
                        {
                            Console.WriteLine("connectivityManager.BindProcessToNetwork(null);");
                            connectivityManager.BindProcessToNetwork(null);
                        }
                        else
                        {
                            Console.WriteLine("ConnectivityManager.SetProcessDefaultNetwork(null);");
                            //https://developer.android.com/reference/android/net/ConnectivityManager.html#setProcessDefaultNetwork
                #pragma warning disable 0618
                            ConnectivityManager.SetProcessDefaultNetwork(null);
                #pragma warning restore 0618
                        }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                PlatformSpecific.Instance.RayGunClientSendInBackground(e, new List<string>() { "non-critical", "UnbindWifiNetwork" });
            }
        }
    }
}
