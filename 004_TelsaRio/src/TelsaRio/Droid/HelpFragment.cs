/*
 * Shows one page of a context help text. The page index and the raw help string travel in the
 * fragment's Arguments bundle and are read back in OnCreate. OnCreateView then parses the string
 * with ContextHelp and fills an image, a title and a body for that page.
 */
using System;
using Android.OS;
using Android.Views;
using Android.Widget;
using TelsaRio.Common.Common.Model;
using Android.App;
using Android.Content;
using Android.Support.V4.App;




namespace TelsaRio.Droid
{
    public class HelpFragment : Android.Support.V4.App.Fragment
    {
        /// <summary>
        /// Index into ContextHelp.PageContents; read from Arguments in OnCreate.
        /// </summary>
        int helpposition = 0;
        public string contextHelpString;

        /// <summary>
        /// The system recreates the fragment through this constructor and hands it the arguments
        /// that the other one stored.
        /// </summary>
        public HelpFragment()
        {
        }

        public HelpFragment(int position, string cHelp)
        {
            // The keys "position" and "contextHelp" must match the ones read in OnCreate.
            Arguments = new Bundle();
            Arguments.PutInt("position", position);
            Arguments.PutString("contextHelp", cHelp);
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Read here, before OnCreateView, which uses both values.
            helpposition = Arguments.GetInt("position");
            this.contextHelpString = Arguments.GetString("contextHelp");
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container,
                                          Bundle savedInstanceState)
        {
            View view = null;
            try
            {

                view = LayoutInflater.From(Activity).Inflate(Resource.Layout.HelpFragmentLayout, container, false);

                var help = new ContextHelp(contextHelpString);


               var title = help.Title;

                int imageResId = 0;
                try
                {
                    // A name such as 'step1.png ' becomes 'step1' and is looked up as a
                    // Resource.Drawable field by reflection. A missing field or a page index out
                    // of range falls back to NoImage.
                    var imageName = help.PageContents[helpposition].ImageName.Trim().Replace(".png", "");
                    imageResId = (int)typeof(Resource.Drawable).GetField(imageName).GetValue(null);

                }
                catch
                {
                    imageResId = Resource.Drawable.NoImage;
                }

                view.FindViewById<ImageView>(Resource.Id.imageView1).SetImageResource(imageResId);

                // An index out of range here jumps to the outer catch, which still returns the
                // inflated view with its texts unset.
                view.FindViewById<TextView>(Resource.Id.helptitle).Text = help.PageContents[helpposition].Title;
                view.FindViewById<TextView>(Resource.Id.helpMessage).Text = help.PageContents[helpposition].Body;
            }
            catch (Exception e)
            {

            }
            return view;
        }

    }
}
