/*
 * Lists the robot's cleaning schedule entries and offers a button to create a new entry. The whole
 * page, including the layout, is rebuilt in RenderPage on every OnResume, so changes made in
 * DetailScheduleActivity show when the user returns. Entries come from
 * CleaningSchedule.Instance.Schedule. When there are none, a placeholder with localized texts
 * replaces the list.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Support.Design.Widget;
using Android.Support.V7.App;
using Android.Util;
using Android.Views;
using Android.Widget;
using Bratazo.Common.InteractiveMaps;
using TelsaRio.Common.Functionallity;

namespace TelsaRio.Droid.Controllers.Scheduling
{
    [Activity(Label = "CustomScheduleActivity", ScreenOrientation = ScreenOrientation.Portrait, Theme = "@style/BratazoAppCompat")]
	public class CustomScheduleActivity : AppCompatActivity
	{
		ListView listView;
		/// <summary>
		/// Created anew on each render, and only when entries exist.
		/// </summary>
		CScheduleListAdapter lvadapter;
		/// <summary>
		/// Standard Content
		/// </summary>
		/// <param name="savedInstanceState">Needed to accomodate screen changes</param>
		protected override void OnCreate(Bundle savedInstanceState) {
			// The layout is not inflated here. RenderPage does that from OnResume, which always
			// follows OnCreate.
			base.OnCreate(savedInstanceState);
		}

        /// <summary>
        /// Rendering the page
        /// </summary>
        public void RenderPage()
        {
            // Inflating the layout again gives fresh views, so the click handler below is attached
            // to a new button and handlers do not pile up across resumes.
            SetContentView(Resource.Layout.custom_schedule);
            UiHelper.ConfigureGUI(this, FindViewById<CoordinatorLayout>(Resource.Id.topLayout));

			var toolbar = this.FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
			SetSupportActionBar(toolbar);

			SupportActionBar.SetDisplayHomeAsUpEnabled(true);
			SupportActionBar.SetHomeButtonEnabled(true);
            
			//Bind the Fonts
			Android.Graphics.Typeface tfRegular = FontHelper.GetFontRegular(this.Assets);
			listView = FindViewById<ListView>(Resource.Id.lv);

            // Set default in case there is nothing on the robot. CapabilityInteractiveMaps is only set after Refresh.
            if (RobotManager.Instance.CapabilityInteractiveMaps)
            {
                // RobotSchedule2 and its Entries list are set up only when they are missing;
                // existing data is kept.
                if (CleaningSchedule.Instance.RobotSchedule2 == null)
                {
                    CleaningSchedule.Instance.RobotSchedule2 = new ScheduleV2();
                }
                if (CleaningSchedule.Instance.RobotSchedule2.Entries == null)
                {
                    CleaningSchedule.Instance.RobotSchedule2.Entries = new System.Collections.Generic.List<ScheduleV2Entry>();
                }
            }

            var schedulentries = CleaningSchedule.Instance.Schedule.Entries;

			//Show Text if no Schedule is set.
			if(schedulentries == null || schedulentries.Count == 0)
			{
				FindViewById<View>(Resource.Id.lv).Visibility = ViewStates.Gone;
				FindViewById<View>(Resource.Id.layoutNoMap).Visibility = ViewStates.Visible;

				FindViewById<TextView>(Resource.Id.tvNoMapTitle).Text = TelsaRio.Common.Common.Language.Get("NoMaps_Title");

				FindViewById<TextView>(Resource.Id.tvNoMapDescription).Text = TelsaRio.Common.Common.Language.Get("NoMaps_Body");
			}
			else
			{
				//Display corresponding tab content
				FindViewById<View>(Resource.Id.lv).Visibility = ViewStates.Visible;
				FindViewById<View>(Resource.Id.layoutNoMap).Visibility = ViewStates.Gone;

				//Bind the listview and adapter
				lvadapter = new CScheduleListAdapter(this);
				listView.Adapter = lvadapter;
				// The adapter reads the entries from this field, assigned after the adapter is
				// attached to the ListView.
				lvadapter.schedulentries = schedulentries;
			}

			var fab = this.FindViewById<Android.Support.Design.Widget.FloatingActionButton>(Resource.Id.fab);
			fab.Click += (sender, e) =>
			{
				// Without the interactive-maps capability, tapping the button does nothing.
				if (RobotManager.Instance.CapabilityInteractiveMaps)
				{
					// Create a new entry, day = -1 indicates new entry
					var intent = new Intent(Application.Context, typeof(DetailScheduleActivity));
					// WEEKDAY -1 tells DetailScheduleActivity to create a new entry; SingleTop
					// reuses it if it is already on top.
					intent.PutExtra("WEEKDAY", -1);
					intent.SetFlags(ActivityFlags.SingleTop);
					StartActivity(intent);
				}
			};

		}
		/// <summary>
		/// Standard method
		/// </summary>
		protected override void OnResume(){
			base.OnResume();
			RenderPage();
		}

		/// <summary>
		/// Sets The back button
		/// </summary>
		/// <param name="item"></param>
		/// <returns></returns>
		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			// Home is the up arrow enabled above; finishing returns to the previous activity.
			if (item.ItemId == Android.Resource.Id.Home)
			{
				this.Finish();
				return true;
			}
			else
				return base.OnOptionsItemSelected(item);
		}
	}
}
