using Android.Content;
using Android.Content.Res;
using Android.Graphics;


namespace TelsaRio.Droid
{
	/// <summary>
	/// Extension methods on AssetManager that load the bundled fonts from the assets "fonts"
	/// folder.
	/// </summary>
	public static class FontHelper
	{

		public static Android.Graphics.Typeface GetFontRegular(this AssetManager _context)
		{
			// A new Typeface is created from the asset on every call; nothing is cached.
			return Typeface.CreateFromAsset(_context, "fonts/Regular.otf");
		}

		public static Android.Graphics.Typeface GetFontSemiBold(this AssetManager _context)
		{
			return Typeface.CreateFromAsset(_context, "fonts/SemiBold.otf");
		}

		public static Android.Graphics.Typeface GetFontLight(this AssetManager _context)
		{
			return Typeface.CreateFromAsset(_context, "fonts/Light.otf");
		}
	}
}
