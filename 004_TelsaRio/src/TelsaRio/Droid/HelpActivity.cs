namespace TelsaRio.Droid {
	
	using Android.App;
	using Android.Content.PM;
	using Android.OS;
	using Android.Views;
	using Android.Widget;
	using Android.Support.V7.App;
	using TelsaRio.Common.Common;
	using Android.Support.V4.View;
	using ViewPagerIndicator;

	/// <summary>
	/// Help activity.
	/// </summary>
	[Activity(Theme = "@style/BratazoAppCompat",
						ScreenOrientation = ScreenOrientation.Portrait)]
	public class HelpActivity : AppCompatActivity {

		/// <summary>
		/// The m adapter.
		/// </summary>
		public HelpAdapter mAdapter;
		/// <summary>
		/// The m pager.
		/// </summary>
		public ViewPager mPager;
		/// <summary>
		/// The m indicator.
		/// </summary>
		public PageIndicator mIndicator;

		/// <summary>
		/// The context help.
		/// </summary>
		public string contextHelp;

		/// <summary>
		/// Raises the create event.
		/// </summary>
		/// <param name="savedInstanceState">Saved instance state.</param>
		protected override void OnCreate (Bundle savedInstanceState) {
			base.OnCreate (savedInstanceState);

			// The extra is optional, so contextHelp is null when the screen is opened without it.
			contextHelp = this.Intent?.GetStringExtra("ContextHelp");

			SetContentView (Resource.Layout.Help);

			var rootview = FindViewById(Resource.Id.rootview) as ViewGroup;
			UiHelper.ConfigureGUI(this, rootview);

			renderActivity();
		}

		/// <summary>
		/// Raises the options item selected event.
		/// </summary>
		/// <param name="item">Item.</param>
		public override bool OnOptionsItemSelected (IMenuItem item) {
			if (item.ItemId == Android.Resource.Id.Home) {
				Finish();
				return true;
			}

			return base.OnOptionsItemSelected(item);
		}

		private void renderActivity() {
			var btnBack = (ImageView)FindViewById(Resource.Id.btnBack);
			btnBack.Click += (sender, e) => {
				Finish();            // closes this activity
			};

			mPager = FindViewById<ViewPager>(Resource.Id.pager);
			mAdapter = new HelpAdapter(this, SupportFragmentManager);
			// The indicator can be attached only after the pager has its adapter.
			mPager.Adapter = mAdapter;

			var indicator = FindViewById<CirclePageIndicator>(Resource.Id.indicator);
			mIndicator = indicator;
			indicator.SetViewPager(mPager);
			float density = Resources.DisplayMetrics.Density;
							
			// Sizes are given in dp and turned into pixels, so a density of 2 gives a 14 px radius
			// and a 3 px stroke.
			indicator.SetRadius(7 * density);
			indicator.SetPageColor(Resources.GetColor(Resource.Color.Non));
			indicator.SetFillColor(Resources.GetColor(Resource.Color.darkest_blue));
			indicator.SetStrokeColor(Resources.GetColor(Resource.Color.greyclear));
			indicator.SetStrokeWidth(1.5f * density);
		}
	}
}
