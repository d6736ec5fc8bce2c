/*
 * Extension methods on AssetManager that load the regular, semi-bold and light typefaces from the
 * fonts asset folder; each call creates a new Typeface from the file.
 */
using Android.Content;
using Android.Content.Res;
using Android.Graphics;


namespace TelsaRio.Droid
{
	public static class FontHelper
	{

		public static Android.Graphics.Typeface GetFontRegular(this AssetManager assets)
		{
			return Typeface.CreateFromAsset(assets, "fonts/Regular.otf");
		}

		public static Android.Graphics.Typeface GetFontSemiBold(this AssetManager assets)
		{
			return Typeface.CreateFromAsset(assets, "fonts/SemiBold.otf");
		}

		public static Android.Graphics.Typeface GetFontLight(this AssetManager assets)
		{
			return Typeface.CreateFromAsset(assets, "fonts/Light.otf");
		}
	}
}
