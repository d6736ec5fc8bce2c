/*
 * Shows messages as swipeable pages in a ViewPager. MessageAdapter supplies the pages and a circle
 * indicator marks the current page. The "useCustomMessage" extra, false when missing, is passed to
 * the adapter unchanged. Home, back and each page's dismiss button all go through CloseWindow.
 */
using Android.App;
using Android.Content;
using Android.Views;
using TelsaRio.Common.Common;
using System.Diagnostics;
using Android.Support.Design.Widget;
using Android.Support.V7.App;
using Android.Widget;
using Android.OS;

namespace TelsaRio.Droid
{
    [Activity(ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, Theme = "@style/BratazoAppCompat")]
    public class MessageActivity : AppCompatActivity
    {
        public MessageAdapter mAdapter;
        public Android.Support.V4.View.ViewPager mPager;
        public ViewPagerIndicator.PageIndicator mIndicator;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);


            // Background image is changed depending on device in this activity.
            SetContentView(Resource.Layout.messages_layout);
            ImageView backgroundImage = FindViewById<ImageView>(Resource.Id.messages_background);
            // On tablets the background image is hidden but keeps its space in the layout.
            if (Util.IsTablet(this))
            {
                backgroundImage.Visibility = ViewStates.Invisible;
            }

            UiHelper.ConfigureGUI(this, (ViewGroup)FindViewById(Resource.Id.main_content));

            CollapsingToolbarLayout collapsingToolbar = FindViewById<CollapsingToolbarLayout>(Resource.Id.collapsing_toolbar);

            Android.Support.V7.Widget.Toolbar toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);

            SetSupportActionBar(toolbar);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            SupportActionBar.SetHomeButtonEnabled(true);

            collapsingToolbar.SetTitle(Language.Get("LeftMenu_Messages"));
            collapsingToolbar.SetExpandedTitleTextAppearance(Resource.Style.TextAppearanceDashboardTitle);


            mPager = FindViewById<Android.Support.V4.View.ViewPager>(Resource.Id.pager);

            bool useCustomMessage = Intent.GetBooleanExtra("useCustomMessage", false);

            mAdapter = new MessageAdapter(this, SupportFragmentManager, useCustomMessage);
            mPager.Adapter = mAdapter;


            ViewPagerIndicator.CirclePageIndicator indicator = (ViewPagerIndicator.CirclePageIndicator)FindViewById(Resource.Id.indicator);
            mIndicator = indicator;
            indicator.SetViewPager(mPager);

            // The indicator sizes are given in dp and multiplied by the screen density; at density
            // 2 the radius is 14 px and the stroke 3 px.
            float density = Resources.DisplayMetrics.Density;
            indicator.SetRadius(7 * density);
            indicator.SetPageColor(Resources.GetColor(Resource.Color.dot_color));
            indicator.SetFillColor(Resources.GetColor(Resource.Color.dot_fill_color));
            indicator.SetStrokeColor(Resources.GetColor(Resource.Color.line_color));
            indicator.SetStrokeWidth(1.5f * density);

        }

        /// <summary>
        /// When App.IsRetired is set the process is killed outright. Otherwise the dashboard is
        /// started with NewTask, ClearTop and ClearTask, so the task is cleared and the dashboard
        /// starts fresh in it, and this activity finishes.
        /// </summary>
        public void CloseWindow()
        {
            if (App.IsRetired)
            {
                Process.GetCurrentProcess().Kill();
            }
            else
            {

                Intent dashboardActivity = new Intent(this, typeof(DashboardMainActivity));
                dashboardActivity.SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearTop | ActivityFlags.ClearTask);
                StartActivity(dashboardActivity);
                Finish();
            }
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {

            // Home closes the window the same way as back and the dismiss button.
            if (item.ItemId == Android.Resource.Id.Home)
            {
                CloseWindow();
                return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        public override void OnBackPressed()
        {
            CloseWindow();
            base.OnBackPressed();
        }
    }


}
