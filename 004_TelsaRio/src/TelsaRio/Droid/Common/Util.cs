/*
 * Static helpers for Android screens: extension checks for email and password input, keyboard
 * display, tablet detection by physical diagonal, and checking for or launching other installed
 * apps by package name.
 */
using System;
using System.Text.RegularExpressions;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Net;
using Android.Content.PM;
using Java.Util;
using System.Runtime.ExceptionServices;

namespace TelsaRio.Droid
{
    public static class Util
    {
        public static bool IsValidEmail(this string email)
        {
            if (string.IsNullOrWhiteSpace(email))
                return false;
            string strRegex = @"^([a-zA-Z0-9_\-\.]+)@((\[[0-9]{1,3}" +
                  @"\.[0-9]{1,3}\.[0-9]{1,3}\.)|(([a-zA-Z0-9\-]+\" +
                  @".)+))([a-zA-Z]{2,4}|[0-9]{1,3})(\]?)$";

            Regex re = new Regex(strRegex);
            return re.IsMatch(email);
        }

        public static bool IsValidPassword(this string password)
        {
            // Requires at least 8 characters and a non-null string.
            return password.Length > 7;
        }

        public static void ShowKeyboard(View view)
        {
            // Focus comes first because the input manager shows the keyboard for the focused view.
            view.RequestFocus();
            var inputManager = Application.Context.GetSystemService(Context.InputMethodService) as InputMethodManager;
            // The toggle would hide a keyboard that is shown, so it only serves when the view
            // could not show it.
            if (!inputManager.ShowSoftInput(view, ShowFlags.Forced))
                inputManager.ToggleSoftInput(ShowFlags.Forced, HideSoftInputFlags.ImplicitOnly);
        }

        /// <summary>
        /// Computes the diagonal in inches as √((w/dpi)² + (h/dpi)²). Example: 1200x1920 at 320 dpi
        /// gives √(3.75² + 6²) ≈ 7.07, so it counts as a tablet. The context must be an Activity,
        /// or the cast throws.
        /// </summary>
        public static bool IsTablet(this Context context)
        {
            var display = ((Activity)context).WindowManager.DefaultDisplay;
            DisplayMetrics mat = new DisplayMetrics();
            display.GetMetrics(mat);

            double x = Math.Pow((double)mat.WidthPixels / (double)mat.DensityDpi, 2);
            double y = Math.Pow((double)mat.HeightPixels / (double)mat.DensityDpi, 2);
            double screenInches = Math.Sqrt(x + y);
            if (screenInches >= 7.0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public static bool IsAppInstalled(this Context context, string packageName)
        {
            try
            {
                // Throws when the package is absent; any exception here is reported as not
                // installed.
                context.PackageManager.GetApplicationInfo(packageName, PackageInfoFlags.Activities);
            }
            catch
            {
                return false;
            }
            return true;
       
        }

        public static bool LaunchApp(this Activity activity, string packageName)
        {
            // The app's launcher intent; null, which fails the start, when it is not installed.
            Intent intent = activity.PackageManager.GetLaunchIntentForPackage(packageName);
            try
            {
                // Request code 1000 identifies the result when it returns to this activity; any
                // exception during the start yields false.
                activity.StartActivityForResult(intent, 1000);
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
