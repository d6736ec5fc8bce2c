/*
 * Declares a pager fragment with no view of its own: OnCreateView returns null, and the class
 * otherwise only holds a helper that writes a bitmap as PNG into a maps folder on external
 * storage.
 */
using System;
using Android.App;
using Android.Graphics;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using File = System.IO.File;
using Environment = Android.OS.Environment;
using TelsaRio.Droid;
using Android.Content.Res;

namespace ViewPagerIndicator
{
    class RobotFragment : Android.Support.V4.App.Fragment
    {
        static RobotFragment()
        {

        }

        /// <summary>
        /// Save Map to storage (for debug use only) ref http://forums.xamarin.com/discussion/15643/android-bitmap-saving-to-external-sd-card
        /// </summary>
        /// <param name="bitmap"></param>
        /// <param name="fileName"></param>
        private void SaveBitmapToFile(Bitmap bitmap, string fileName)
        {
            // The folder is created if absent, and a file of the same name is overwritten.
            Java.IO.File externalPath = Environment.ExternalStorageDirectory;
            string exPath = System.IO.Path.Combine(externalPath.Path, "maps");

            System.IO.Directory.CreateDirectory(exPath);
            exPath = System.IO.Path.Combine(exPath, fileName);
            using (var os = new System.IO.FileStream(exPath, System.IO.FileMode.Create))
            {
                bitmap.Compress(Bitmap.CompressFormat.Png, 100, os);
            }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // A null view means the fragment is attached without any UI.
            return null;
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            // Nothing beyond the base state is saved.
            base.OnSaveInstanceState(outState);
        }

    }

}
