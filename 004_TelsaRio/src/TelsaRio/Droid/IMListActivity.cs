/*
 * Shows the maps of the current robot as a list, or a "no maps" panel when there are none, and
 * opens a context help screen once on first use. OnCreate only picks the help key and shows help
 * if it has not been shown yet. The layout itself is built by RenderPage, which runs on every
 * OnResume and again whenever the maps handler raises PropertyChanged. The handler subscription is
 * added in RenderPage and removed in OnPause, so updates only re-render while the page is in
 * front.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Widget;
using Android.Views;
using TelsaRio.Droid;
using TelsaRio.Common.Common.Model;
using TelsaRio.Common.InteractiveMaps;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Support.Design.Widget;
using TelsaRio.Common.Functionallity;
using TelsaRio.Common.Common;
using Bratazo.Common.InteractiveMaps;
using TelsaRio.Common.Capabilities;

namespace TelsaRio.Droid
{
    [Activity(Label = "@string/Zones_Header", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, Theme = "@style/BratazoAppCompat")]
    public class IMListActivity : AppCompatActivity
    {

        /// <summary>
        /// Bottom sheet container and its behaviour; nothing in this activity assigns or reads
        /// them.
        /// </summary>
        public LinearLayout sheet;
        public BottomSheetBehavior bottomSheetBehavior;

        public InteractiveMapDetailed interactiveMapDetailed;

        /// <summary>
        /// Rebuilt on every RenderPage that finds maps, so it always wraps the latest map list.
        /// </summary>
        private IMListAdapter lvadapter;
        private ListView listView;

        /// <summary>
        /// No content view is set here; RenderPage, called from OnResume, builds the whole layout
        /// after this returns.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            ContextHelp contextHelp;
            // The help key depends on two capabilities: AvoidZones plus FreezeMapOnDemand gives
            // "FloorPlanner", AvoidZones alone gives "FloorPlanner_Sept", and no AvoidZones gives
            // "FloorPlanner_SeptTactical". ShowContextHelp repeats the same choice, so the two
            // must stay in step.
            if (CapabilitiesExtensions.IsActive(Capability.AvoidZones))
            {
                if (CapabilitiesExtensions.IsActive(Capability.FreezeMapOnDemand))
                {
                    contextHelp = new ContextHelp("FloorPlanner");
                }
                else
                {
                    contextHelp = new ContextHelp("FloorPlanner_Sept");
                }
            }
            else
            {
                contextHelp = new ContextHelp("FloorPlanner_SeptTactical");
            }
            // Each key keeps its own shown flag, so help appears once per key.
            if (!contextHelp.IsShown)
            {
                ShowContextHelp();
                contextHelp.SetShown();
            }
        }

        #region Toolbar Functions

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // The toolbar's up arrow, enabled in RenderPage, closes this activity.
            if (item.ItemId == Android.Resource.Id.Home)
            {
                Finish();
                return true;
            }
            return base.OnOptionsItemSelected(item);
        }
        #endregion Toolbar Functions

        #region Render Method
        /// <summary>
        /// Renders the page with the maps of the current robot
        /// </summary>
        public void RenderPage()
        {

            // Setting the content view again on each render throws away the old views, so every
            // FindViewById below returns the new ones.
            SetContentView(Resource.Layout.IMListLayout);
            
            //Configure Hamburger and Options for this Page with the help of UIBuilder
            UiHelper.ConfigureGUI(this, FindViewById<CoordinatorLayout>(Resource.Id.coordinatorLayout1));

            //Add Toolbar to Page
            var toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar1);
            SetSupportActionBar(toolbar);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            SupportActionBar.SetHomeButtonEnabled(true);
            FontHelper.GetFontRegular(Assets);

            listView = FindViewById<ListView>(Resource.Id.listView);

            FindViewById<ImageView>(Resource.Id.contexthelp).Click += (sender, e) =>
            {
                ShowContextHelp();
            };
            // The map list comes from the handler for the robot in the current scope; the
            // subscription below goes to CurrentInstance.
            var maplist = InteractiveMapsHandler.Instance(RobotManager.Instance.Scope.RobotId).GuiMaps;
            // One handler while the page shows: each render replaces the one before, and OnPause
            // removes it.
            InteractiveMapsHandler.CurrentInstance().PropertyChanged -= Maps_PropertyChanged;
            InteractiveMapsHandler.CurrentInstance().PropertyChanged += Maps_PropertyChanged;

            // A null list and an empty list both show the "no maps" panel and hide the list.
            if (maplist == null || maplist.Count == 0)
            {
                FindViewById<View>(Resource.Id.listView).Visibility = ViewStates.Gone;
                FindViewById<View>(Resource.Id.no_maps).Visibility = ViewStates.Visible;
                FindViewById<TextView>(Resource.Id.no_map_header).Text = Language.Get("NoMaps_Title");
                FindViewById<TextView>(Resource.Id.no_map_body).Text = Language.Get("NoMaps_Body");
            }
            else
            {
                FindViewById<View>(Resource.Id.listView).Visibility = ViewStates.Visible;
                FindViewById<View>(Resource.Id.no_maps).Visibility = ViewStates.Gone;
                lvadapter = new IMListAdapter(this);
                listView.Adapter = lvadapter;
                // The maps are handed to the adapter after it is attached to the list view.
                lvadapter.guimaps = maplist;
            }
        }
        #endregion Render Method

        private void ShowContextHelp()
        {
            Intent helpActivityIntent = new Intent(this, typeof(HelpActivity));
            if (CapabilitiesExtensions.IsActive(Capability.AvoidZones))
            {
                if (CapabilitiesExtensions.IsActive(Capability.FreezeMapOnDemand))
                {
                    helpActivityIntent.PutExtra("ContextHelp", "FloorPlanner");
                }
                else
                {
                    helpActivityIntent.PutExtra("ContextHelp", "FloorPlanner_Sept");
                }
            }
            else
            {
                helpActivityIntent.PutExtra("ContextHelp", "FloorPlanner_SeptTactical");
            }
            // The help activity is started for a result under the ContextHelp request code.
            StartActivityForResult(helpActivityIntent, (int)RequestCode.ContextHelp);
        }

        /// <summary>
        /// Each return to the page re-renders it, which also re-attaches the PropertyChanged
        /// handler.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            RenderPage();
        }

        protected override void OnPause()
        {
            base.OnPause();
            InteractiveMapsHandler.CurrentInstance().PropertyChanged -= Maps_PropertyChanged;
        }

        /// <summary>
        /// Any property change on the maps handler rebuilds the whole page, not just the list.
        /// </summary>
        private void Maps_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            RenderPage();
        }
    }
}
