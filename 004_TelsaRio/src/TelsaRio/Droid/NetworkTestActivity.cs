/*
 * Runs TaiwanTest and shows each line it reports in one growing text view.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using TelsaRio.Common;
using TelsaRio.Common.Common;
using TelsaRio.Common.Services;

namespace TelsaRio.Droid
{
	[Activity (Label = "Network test",Theme = "@style/BratazoUtilityTheme", ScreenOrientation = ScreenOrientation.Portrait)]
	class NetworkTestActivity : ActivityWithBackbutton
	{
		protected override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);
            SetContentView(Resource.Layout.network_test_layout);
            UiHelper.ConfigureGUI(this, FindViewById<ViewGroup>(Resource.Id.main_content));

            TextView TextViewMessage = FindViewById<TextView>(Resource.Id.textViewMessage);

            // Cleared first, because each report is appended to the current text.
            TextViewMessage.Text = "";
            TaiwanTest.Run((str) => {
				// The callback is posted to the UI thread before it touches the view, and each
				// report is added as its own line.
				RunOnUiThread(() => {
					TextViewMessage.Text = TextViewMessage.Text + str + "\n";
				});
			});

		}



	}
}
