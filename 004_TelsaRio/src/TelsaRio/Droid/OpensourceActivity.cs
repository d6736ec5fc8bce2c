/*
 * Shows the open-source licence page, where tapping a licence line reads a text file from the app
 * assets and opens its contents in TermsActivity.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.V4.App;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace TelsaRio.Droid
{
    [Activity(Label = "@string/OpenSourceMenutext", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, Theme = "@style/BratazoUtilityTheme")]
    class OpensourceActivity: ActivityWithBackbutton
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.Opensource);
            UiHelper.ConfigureGUI(this, FindViewById<ViewGroup>(Resource.Id.topcontainer));
            // Each tap reads the file again; nothing is cached between taps.
            FindViewById<TextView>(Resource.Id.opensource_textmit).Click += (sender, e) =>
                {
                    ShowLicenceInfo("LICENSE.txt");
                };

            FindViewById<TextView>(Resource.Id.opensource_textgpl).Click += (sender, e) =>
                {
                    ShowLicenceInfo("LICENSE.txt");
                };

            FindViewById<TextView>(Resource.Id.opensource_textapache).Click += (sender, e) =>
                {
                    ShowLicenceInfo("MITLicense.txt");
                };
        }

        /// <summary>
        /// Reads the whole asset as text, disposes the reader, then passes the text to
        /// TermsActivity.NewIntent with false; Assets.Open throws when the named asset does not
        /// exist.
        /// </summary>
        private void ShowLicenceInfo(string licensefile)
        {
            string readcontent;

            using (var sr = new System.IO.StreamReader(Assets.Open(licensefile)))
            {
                readcontent = sr.ReadToEnd();
            }
            StartActivity(TermsActivity.NewIntent(this, readcontent, false));
        }
    }
}
