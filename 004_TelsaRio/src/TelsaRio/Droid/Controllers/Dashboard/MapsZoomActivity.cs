using System;
using System.Net;
using Android.App;
using Android.Content.PM;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace TelsaRio.Droid.Controllers.Dashboard
{
    [Activity(Label = "MapsZoomActivity", ScreenOrientation = ScreenOrientation.Portrait, Theme = "@style/BratazoMapTheme")]
	public class MapsZoomActivity : ActivityWithBackbutton	{
		/// <summary>
		/// Standard Content
		/// </summary>
		/// <param name="savedInstanceState"></param>
		protected override void OnCreate(Bundle savedInstanceState){
			base.OnCreate(savedInstanceState);
			SetContentView(Resource.Layout.mapdetail_zoom);
			UiHelper.ConfigureGUI(this, this.FindViewById<ViewGroup>(Resource.Id.topLayout));

			if (Android.OS.BuildVersionCodes.Lollipop <= Android.OS.Build.VERSION.SdkInt)
			{
				ActionBar.SetBackgroundDrawable(new ColorDrawable(this.Resources.GetColor(Resource.Color.blue_low)));
			}
            // A missing extra becomes an empty string, which DownloadData rejects with an
            // exception; like a network error, it leaves the no-map image.
            string imageurl = Intent.GetStringExtra("Imageurl") ?? "";
			var ivMap = this.FindViewById<ImageView>(Resource.Id.iv1);
			System.Threading.Tasks.Task.Run(() => {
				try {
					Bitmap imgbitmap = GetImageBitmapFromUrl(imageurl);
					RunOnUiThread(() => ivMap.SetImageBitmap(imgbitmap));
				} catch (Exception) {
					RunOnUiThread(() => ivMap.SetImageResource(Resource.Drawable.nomap));
				}
			});
		}
		/// <summary>
		/// Downloads synchronously on the calling thread, here a worker thread, and returns null when
		/// no bytes arrive or decoding fails.
		/// </summary>
		Bitmap GetImageBitmapFromUrl(string url){
			Bitmap imageBitmap = null;
			using (var webClient = new WebClient())//WebClient class inherits IDisposable
			{
				var imageBytes = webClient.DownloadData(url);//Download the image as byte[] array
				if (imageBytes != null && imageBytes.Length > 0)
				{
					imageBitmap = BitmapFactory.DecodeByteArray(imageBytes, 0, imageBytes.Length);
				}
			}//dispose WebClient
			return imageBitmap;
		}
	}
}
