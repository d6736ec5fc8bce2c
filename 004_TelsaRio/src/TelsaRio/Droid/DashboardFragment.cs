/*
 * Runs the robot dashboard screen. OnCreateView inflates the layout, loads the shared charger and
 * robot icons, and wires taps either to robot commands or to other activities. While the fragment
 * is resumed, it listens to cleaning-session updates, cleaned-area changes and several RobotScope
 * property bindings, and OnPause removes all of them. A session update travels HandleUpdate →
 * ShowMap → MakeMap. MakeMap draws the ground map, the charger icon and the robot icon into one
 * padded bitmap. The static icon bitmaps and the magnification factor are copied into MapHelper so
 * its drawing helpers use the same values.
 */
namespace TelsaRio.Droid
{
	using System;
	using System.Linq;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Threading.Tasks;

	using Android.App;
	using Android.Content;
	using Android.OS;
	using Android.Runtime;
	using Android.Support.V4.App;
	using Android.Views;
	using Android.Views.Animations;
	using Android.Widget;
	using Android.Graphics;
	using TelsaRio.Common;
	using TelsaRio.Common.Common;
	using TelsaRio.Common.Functionallity;
	using Bratazo.Common.CleaningSessions;
	using TelsaRio.Common.CleanedAreas;
	using TelsaRio.Common.CleaningSessions;

/// <summary>
/// DashboardFragment.
/// </summary>
public class DashboardFragment : Android.Support.V4.App.Fragment
{
	/// <summary>
	/// Root of the inflated layout, assigned in OnCreateView. Every handler looks up child views
	/// through it, so none of them may run before the view exists.
	/// </summary>
	View view;
	/// <summary>
	/// Stops SubscribeMap from registering HandleUpdate twice. OnPause clears it together with
	/// UnsubscribeAll, so the next OnResume subscribes again.
	/// </summary>
	bool subscribing;
	/// <summary>
	/// Factor that multiplies the decoded map size: 2 on Lollipop and later, 1 below. MakeMap
	/// upscales only when it is not 1.
	/// </summary>
	int magnifymap;

	/// <summary>
	/// Called when [create view].
	/// </summary>
	/// <param name="inflater">The inflater.</param>
	/// <param name="container">The container.</param>
	/// <param name="savedInstanceState">State of the saved instance.</param>
    public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
    {
        view = inflater.Inflate(Resource.Layout.Dashboard, container, false);

        if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
        {
            magnifymap = 2;
        }
        else
        {
            magnifymap = 1;
        }

        // MapHelper keeps its own static copy of the factor, so it has to be set here before any
        // map is drawn.
        MapHelper.magnifymap = magnifymap;

        // These three source bitmaps are static and decoded again on every view creation. MakeMap
        // draws scaled copies of them and recycles only the copies, never these originals.
        chargerOrg = BitmapFactory.DecodeResource(Application.Context.Resources, Resource.Drawable.charger);
        robotInCharger = BitmapFactory.DecodeResource(
            Application.Context.Resources,
            Resource.Drawable.oval_blue_avatar_robot_idle);
        robotInMap = BitmapFactory.DecodeResource(
            Application.Context.Resources,
            Resource.Drawable.oval_white_red_avatar_robot);

        // MapHelper gets the same bitmap references, so both classes draw with identical icons.
        MapHelper.chargerOrg = DashboardFragment.chargerOrg;
        MapHelper.robotInCharger = DashboardFragment.robotInCharger;
        MapHelper.robotInMap = DashboardFragment.robotInMap;



		var menuIcon = (ImageView)view.FindViewById(Resource.Id.ic_menu);
		// The menu toggles only when the host is a DashboardMainActivity; under any other host the
		// tap does nothing.
		menuIcon.Click += (object sender, EventArgs e) => {
			var dashboardMainActivity = Activity as DashboardMainActivity;
			if (dashboardMainActivity != null) {
				dashboardMainActivity.Toggle();
			}
		};

		ic_mapsactivity = (ImageView)view.FindViewById(Resource.Id.ic_mapsactivy);
		ic_mapsactivity.Click += (object sender, EventArgs e) => {
			// The history selection screen opens only if at least one cleaning exists; otherwise
			// the tap is ignored.
			if (DashBoardFacade.AnyCleanings()) {
				var intent = new Intent(this.Context, typeof(HistorySelectionActivity));
				StartActivity(intent);
			} 
		};


        var layoutPlay = (LinearLayout)view.FindViewById(Resource.Id.layoutPlay);
        // The play or pause action is chosen from the current visibility of the play icon, not
        // from the robot status. The RobotStatus binding later sets both icons again from
        // DashBoardFacade.
        layoutPlay.Click += (sender2, e) => {
            var btnPlay = (ImageView)view.FindViewById(Resource.Id.btnPlay);
            var btnPause = (ImageView)view.FindViewById(Resource.Id.btnPause);
            if (btnPlay.Visibility == ViewStates.Visible) {
                // Records the tap. The next HandleUpdate that has a session shows the elapsed
                // milliseconds once and then clears playstart.
                playstart = true;
                playTime = DateTime.Now;

                btnPlay.Visibility = ViewStates.Gone;
                btnPause.Visibility = ViewStates.Visible;
                // The icons swap before the command is awaited. If sending fails, SendRobotCommand
                // only shows an error alert.
                SendRobotCommand(CleaningCommand.Play);

            } else {
                SendRobotCommand(CleaningCommand.Stop);
                btnPlay.Visibility = ViewStates.Visible;
                btnPause.Visibility = ViewStates.Gone;
            }
        };

		var layoutSummere = (LinearLayout)view.FindViewById(Resource.Id.layoutSummere);

		// The same control sends Home while the home icon is visible and Spot otherwise. That
		// visibility comes from DashBoardFacade.ShowHome in the RobotStatus binding.
		layoutSummere.Click += (object sender, EventArgs e) => {
			var btnHome = (ImageView)view.FindViewById(Resource.Id.btnHome);
			if (btnHome.Visibility == ViewStates.Visible)
			{
				SendRobotCommand(CleaningCommand.Home);
			}
			else {
				SendRobotCommand(CleaningCommand.Spot);
			}
		};

		var btnSuck = (LinearLayout)view.FindViewById(Resource.Id.layoutSuck);

		// Opens CustomPlayActivity on every tap, with no precondition, using the application
		// context.
		btnSuck.Click += (sender, e) => {
				var intent = new Intent(Android.App.Application.Context, typeof(CustomPlayActivity));
				StartActivity(intent);
		};

		var btnHistory = (Button)view.FindViewById(Resource.Id.btnHistory);
		btnHistory.Click += (sender, e) => {
			// History opens only when the current period has cleanings. The period id is passed as
			// the "periodId" extra.
			if (DashBoardFacade.AnyCleaningsThisPeriod()) {
				var intent = new Intent(this.Context, typeof(HistoryActivity));
				intent.PutExtra("periodId", DashBoardFacade.GetCurrentPeriod());
				StartActivity(intent);
			} 
		};

		return view;

    }

	/// <summary>
	/// Builds the map image: it reads the size of the encoded map, loads a scaled-down copy,
	/// enlarges it by magnifymap, then draws it on a larger canvas padded by the robot size. On top
	/// it draws the charger, the robot and an optional error symbol, shows the result in imageMap
	/// and, when the conditions hold, starts the pose circle on imageRobot.
	/// </summary>
	private void MakeMap(CleaningSession cleaning, byte[] arr, ImageView imageMap, ImageView imageRobot, int questionImage, int errorSharpImage)
	{
        // A 1×1 placeholder that the real canvas bitmap replaces later. If anything throws before
        // SetImageBitmap, imageMap keeps its previous image.
        Bitmap bitmap = Bitmap.CreateBitmap(1, 1, Bitmap.Config.Rgb565);
		try
		{
			System.GC.Collect();

			// Logs the free heap right after the collection, before the map is decoded.
			long freeMem = Java.Lang.Runtime.GetRuntime().FreeMemory();
			Console.WriteLine("AvailMem: {0} bytes", freeMem);

			// OutWidth and OutHeight from these options set the canvas size, whatever size the
			// scaled-down load actually produces.
			Android.Graphics.BitmapFactory.Options options = MapHelper.GetBitmapOptionsOfImageAsync(arr);

			//Actual load
			Bitmap groundBitmap = MapHelper.LoadScaledDownBitmapForDisplayAsync(options, 512, 512, arr);

			// On API 21 and above the scaled map is enlarged again without filtering, so
			// magnifymap 2 gives a bitmap of twice the map's size before the overlays are drawn.
			if (magnifymap != 1)
			{
				groundBitmap = Android.Graphics.Bitmap.CreateScaledBitmap(groundBitmap,
									 options.OutWidth * magnifymap,
									 options.OutHeight * magnifymap, false);
			}


			// Worked example: OutWidth 400 with magnifymap 2 gives width 800. A robot scale factor
			// of 0.05 then gives rosboteSize1 = 40, and the canvas width is 800 + 2×40 = 880.
			int width = options.OutWidth * magnifymap;
			int height = options.OutHeight * magnifymap;
            float robotScaleFactor = (float)cleaning.RobotScaleFactor();

			int rosboteSize1 = (int)(width * robotScaleFactor);
			int rosboteSize2 = (int)(height * robotScaleFactor);


            // The padding on every side equals the robot size, so an icon centred on a pose at the
            // map edge still falls inside the bitmap.
            bitmap = Bitmap.CreateBitmap(width + rosboteSize1 * 2, height + rosboteSize2 * 2, Bitmap.Config.Argb8888);

			var bmOverlay = new Android.Graphics.Canvas(bitmap);

			// The ground is drawn at the padding offset, so pose positions computed as width × X +
			// rosboteSize1 line up with the map.
			bmOverlay.DrawBitmap(groundBitmap, rosboteSize1, rosboteSize2, new Paint());


            //DRAW CHARGEN:
            if (!cleaning.IsRobotAtStartPosition()) {
                // The charger is drawn only while the robot is away from its start position; at
                // the start position the robot-in-charger icon stands in for it.
                var robForChaSca = new Matrix();
				robForChaSca.PostScale((float)cleaning.RobotScaleFactor() * magnifymap, (float)cleaning.RobotScaleFactor() * magnifymap);
				var chargerScal = Bitmap.CreateBitmap(chargerOrg, 0, 0, chargerOrg.Width, chargerOrg.Height, robForChaSca, true);
                // Pose coordinates are used as fractions of the map size. Example: X 0.5, width
                // 800, padding 40, scaled charger width 30 gives a left edge of 400 + 40 − 15 =
                // 425.
                bmOverlay.DrawBitmap(chargerScal, width * cleaning.ChargerPoseImageCoordinates.X + rosboteSize1 - chargerScal.Width / 2, height * cleaning.ChargerPoseImageCoordinates.Y + rosboteSize2 - chargerScal.Height / 2, new Paint());
                // Only the scaled copy is recycled; chargerOrg stays available for later redraws.
                chargerScal.Recycle();
                chargerScal = null;
            }

			//DRAW robot:
			var robForRobSca = new Matrix();
			// Uses the same scale as the charger, so both icons grow with magnifymap.
			robForRobSca.PostScale((float)cleaning.RobotScaleFactor() * magnifymap, (float)cleaning.RobotScaleFactor() * magnifymap);

            // The robot is rotated only when there is no user error. Theta is converted to degrees
            // with 180/3.14 and offset by 90. Example: theta 1.57 → about 90 + 90 = 180 degrees.
            if (cleaning.RobotUserError == null) {
                robForRobSca.PostRotate(90 + cleaning.RobotPoseImageCoordinates.Theta * (180 / 3.14f));
            }
			

            Bitmap robScal;
            // The icon depends on position: the charger-style avatar at the start position, the
            // map avatar elsewhere.
            if (cleaning.IsRobotAtStartPosition()) {
                robScal = Bitmap.CreateBitmap(robotInCharger, 0, 0, robotInCharger.Width, robotInCharger.Height, robForRobSca, true);
            } else {
                robScal = Bitmap.CreateBitmap(robotInMap, 0, 0, robotInMap.Width, robotInMap.Height, robForRobSca, true);
            }
				
            // The robot is centred on its pose in the same way as the charger.
            bmOverlay.DrawBitmap(robScal, width * cleaning.RobotPoseImageCoordinates.X + rosboteSize1 - robScal.Width / 2, height * cleaning.RobotPoseImageCoordinates.Y + rosboteSize2 - robScal.Height / 2, new Paint());


			//DRAW error
            if (cleaning.RobotUserError != null) {
				// MapHelper draws the error symbol with the same map geometry and the scaled robot
				// bitmap.
				MapHelper.DrawSymbol(cleaning, width, height, rosboteSize1, rosboteSize2, bmOverlay, robScal, errorSharpImage);
			}

			// The composed bitmap goes into imageMap. The animated circle, if any, is drawn
			// separately on imageRobot.
			imageMap.SetImageBitmap(bitmap);

			// The circle needs a cleaning, reliable session with a pose, Lollipop or later, and
			// both imageRobot and groundBitmap present.
			if (cleaning != null && cleaning.IsRobotCleaning() && cleaning.IsRobotPoseReliable == true && Android.OS.Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop && imageRobot != null && groundBitmap != null) {
				MapHelper.DrawAnimCircle(cleaning, imageRobot, groundBitmap, width, height, rosboteSize1, rosboteSize2);
			}
			// robScal is recycled only after DrawSymbol has used it, and groundBitmap only after
			// DrawAnimCircle; moving these calls earlier would hand recycled bitmaps to those
			// helpers.
			robScal.Recycle();
			robScal = null;

            groundBitmap.Recycle();
            groundBitmap = null;


		}
		catch (Exception ex)
		{
			// Exceptions never leave MakeMap. They are reported in the background only for
			// developer users; for everyone else the map just stays unchanged.
			if (SharedDataManager.Instance.Data.IsDeveloper) {
                PlatformSpecific.Instance.RayGunClientSendInBackground(ex, new List<string>() { "MakeMap" });
			} 
		}
	}



	/// <summary>
	/// Shows the map.
	/// </summary>
	/// <param name="cleaning">Cleaning.</param>
	void ShowMap (CleaningSession cleaning)
	{
		// Sets the map name, then picks what to show from the cache state of this session's image.
		var imageMap = (SampleScaleImage.ScaleImageView)view.FindViewById(Resource.Id.dashboardMap);
		var imageRobot = (ImageView)view.FindViewById(Resource.Id.imagerobot);
		var txtSummaryName = (TextView)view.FindViewById(Resource.Id.txtSummaryName);

        txtSummaryName.Text = cleaning.PersistentMapName();

		// Without a map image URL, the map view is left as it is.
		if (cleaning.MapImageUrl != null)
		{

            var record = CleaningSessionsHandler.Instance.GetImage(cleaning.Id);

			// A missing record makes the switch value null, which matches no case, so nothing
			// changes.
			switch (record?.State)
			{
				// While fetching, zoom is disabled and a rotating loading indicator replaces the
				// map.
				case CachedImageStatus.fetching:
					imageMap.SetEnableZoom(false);

					imageMap.SetImageResource(Resource.Drawable.loading_indicator);

					// load the animation
					Animation animation = AnimationUtils.LoadAnimation(Android.App.Application.Context, Resource.Animation.rotate);

					// start the animation
					imageMap.StartAnimation(animation);

					break;
				case CachedImageStatus.fetched:
					// stop the animation
					imageMap.ClearAnimation();

					// Once the image is fetched, the rotation stops and the cached bytes are
					// handed to MakeMap.
					MakeMap(cleaning, record.ImageMemStream.ToArray(), imageMap, imageRobot, Resource.Drawable.shared_nomap, Resource.Drawable.error_sharp);
					break;
				// On failure, zoom is disabled and an error icon is shown instead of the map.
				case CachedImageStatus.failed:

					imageMap.SetEnableZoom(false);

					// stop the animation
					imageMap.ClearAnimation();

					imageMap.SetImageResource(Resource.Drawable.error_outline);
					break;
			}

		}

	}

	void ShowCleaningText () {
    }


	/// <summary>
	/// Handles the updated status.
	/// </summary>
	/// <param name="key">Key.</param>
	void HandleUpdatedStatus(string key)
	{
        // The latest status key is kept in a static field that every instance of this fragment
        // shares.
        if (lasthistorykey != key) {
            lasthistorykey = key;
        }

		// The monthly total is only written to the console here.
		HandleMonthTootalCleaning();
		// A null or empty key is treated as offline: the status message is hidden, the
		// no-connection texts are filled in, and the cleaned-area layout is removed.
		if (String.IsNullOrEmpty(key))
		{
            var txtStatusMessage = view.FindViewById(Resource.Id.txtstatusmessage);
            txtStatusMessage.Visibility = ViewStates.Invisible;

			var textViewOfflineTitle = view.FindViewById<TextView>(Resource.Id.textViewOfflineTitle);
			textViewOfflineTitle.Text = TelsaRio.Common.Common.Language.Get("NoConnection_Title");

			var textViewOfflineBody = view.FindViewById<TextView>(Resource.Id.textViewOfflineBody);
			textViewOfflineBody.Text = TelsaRio.Common.Common.Language.Get("NoConnection_Body");
			//if not connected
			((RelativeLayout)view.FindViewById(Resource.Id.layoutCleanded)).Visibility = ViewStates.Gone;
		}
		else
		{
            // With a key, the status message is shown and the imagemap view is hidden.
            var txtStatusMessage = view.FindViewById(Resource.Id.txtstatusmessage);
            txtStatusMessage.Visibility = ViewStates.Visible;

			((ImageView)view.FindViewById(Resource.Id.imagemap)).Visibility = ViewStates.Gone;
		}

		// The status text is set in both branches, including when the message view is invisible.
		View.FindViewById<TextView>(Resource.Id.txtstatusmessage).Text = DashBoardFacade.GetStatusText(key);
    }

	/// <summary>
	/// Handles the updated robot name.
	/// </summary>
	/// <param name="newValue">New robot name.</param>
    void HandleUpdateRobotName(string newValue)
    {
        // Uses Fragment.View, which is the same root that OnCreateView returned.
        this.View.FindViewById<TextView>(Resource.Id.txtRobotName).Text = newValue;
    }


	/// <summary>
	/// Handles the total cleaned area of the month.
	/// </summary>
    void HandleMonthTootalCleaning()
    {
        Console.Write("HandleMonthTootalCleaning:" + DashBoardFacade.GetTotalAreaText());
    }




	/// <summary>
	/// Handles the update.
	/// </summary>
	/// <param name="update">Update.</param>
	void HandleUpdate(CleaningSessionsHandler.Update update)
	{
		
        // Prefers the live session. If there is none, it falls back to the first stored session
        // whose raw area is above 0.1.
        var cs = CleaningSessionsHandler.Instance.LiveCleaningSession;
        if (cs == null) {
            if (CleaningSessionsHandler.Instance.CleaningSessions.Any(cs1 => cs1.AreaRaw() > 0.1)) {
                cs = CleaningSessionsHandler.Instance.CleaningSessions.First(cs1 => cs1.AreaRaw() > 0.1);
            }
        }

		// The map area is updated only when some cleaning exists, either according to the facade
		// or in the handler's list.
		if (DashBoardFacade.AnyCleanings() || CleaningSessionsHandler.Instance.CleaningSessions.Count > 0)
		{
			ShowCleaningText();

			
				if (cs != null)
				{
					// Elapsed time since the last play tap. It is shown only once, because
					// playstart is then cleared.
					TimeSpan timeSpan = DateTime.Now.Subtract(playTime);
					if (playstart == true)
					{
						var txtPlayRunTime2 = view.FindViewById<TextView>(Resource.Id.txtPlayRunTime2);
						txtPlayRunTime2.Text = String.Format("\n{0} milliseconds", timeSpan.TotalMilliseconds);
						playstart = false;
					}

                var imageMap = (SampleScaleImage.ScaleImageView)view.FindViewById(Resource.Id.dashboardMap);
                var mapconfig = view.FindViewById<View>(Resource.Id.mapconfig);
                var mapstarttext = view.FindViewById<View>(Resource.Id.mapstarttext);
                // The default layout shows map configuration and hides the start text. A completed
                // session enables zoom and swaps the two.
                mapconfig.Visibility = ViewStates.Visible;
                mapstarttext.Visibility = ViewStates.Gone;
                if (cs.IsCompleted()) {
                    imageMap.SetEnableZoom(true);

                    mapconfig.Visibility = ViewStates.Gone;
                    mapstarttext.Visibility = ViewStates.Visible;

                }

					// The map is drawn after the visibility changes, for the session chosen above.
					ShowMap(cs);
				}
		}
	}


	/// <summary>
	/// Subscribes the map.
	/// </summary>
	void SubscribeMap()
	{
		// Subscribes once per resume cycle.
		if (!subscribing)
		{
			CleaningSessionsHandler.Instance.Subscribe(HandleUpdate);
			subscribing = true;
		}
	}
		

	/// <summary>
	/// Static icon bitmaps that every instance shares with MapHelper; they are reassigned in
	/// OnCreateView.
	/// </summary>
	static Bitmap chargerOrg;
	static Bitmap robotInCharger;
	static Bitmap robotInMap;
	DateTime playTime;
	bool playstart;
    /// <summary>
    /// Static, so the last status key survives across fragment instances.
    /// </summary>
    static string lasthistorykey;

    /// <summary>
    /// Set only in CheckFirmwareUpgrade and never cleared here, so the firmware check runs at most
    /// once per fragment instance.
    /// </summary>
    bool hasChecked;

    public override void OnResume()
    {
        base.OnResume();

        // Each resume restarts the not-available timestamp on the shared robot scope.
        RobotManager.Instance.Scope.firstNotAvailableTimeStamp = DateTime.Now;

        //Subscribe to map related events
        SubscribeMap();

		// This handler and every binding below are removed in OnPause, so they stay in place only
		// while the fragment is resumed.
		CleanedAreasHandler.Instance.PropertyChanged += CleanedAreasHandler_PropertyChanged;

        //Subscribe to all the ui with binders..Remember to unsubscribe again in OnPause();
        bindings.Add(NotifyHelper.Subscribe(RobotManager.Instance.Scope)
            .ToProperty<string>((RobotScope context) => context.RobotName)
            .OnUpdate(this.HandleUpdateRobotName));


        bindings.Add(NotifyHelper.Subscribe(RobotManager.Instance.Scope)
            .ToProperty<string>((RobotScope context) => context.DashboardStatusTextKey)
            .OnUpdate(this.HandleUpdatedStatus));



        /* SetRobotImageBasedOnStatus status */
        bindings.Add(NotifyHelper.Subscribe(RobotManager.Instance.Scope)
            .ToProperty<int>((RobotScope context) => {
			// Maps robot state to a code: 2 when available and in Pitstop, 1 when available, 0
			// otherwise. Only 2 changes any visibility.
			if (context.IsAvailable)
			{
				if (context.Data.RobotStatus == RobotStatus.Pitstop) {
                    return 2;
                }
			}	
			if (context.IsAvailable)
			{
				return 1;
			}
			return 0;
		}).OnUpdate((int newValue) => {

			// During Pitstop, the map and the summary name are hidden.
			var ivRobotImage = View.FindViewById(Resource.Id.dashboardMap);
			var txtTotalClean = View.FindViewById(Resource.Id.txtSummaryName);
			ivRobotImage.Visibility = newValue == 2 ? ViewStates.Gone : ViewStates.Visible;
			txtTotalClean.Visibility = newValue == 2 ? ViewStates.Gone : ViewStates.Visible;
		}));

            /* SetWarningSignBasedOnBattery status */
            bindings.Add(NotifyHelper.Subscribe(RobotManager.Instance.Scope)
                .ToProperty<BatteryGuiStatus>((RobotScope context) => context.BatteryGuiStatus)
                .OnUpdate((BatteryGuiStatus newValue) => {
                // The low-battery sign appears only outside error mode and at zero or
                // blinking-zero bars; in error mode it is always hidden.
                if (DashBoardFacade.ErrorMode() == false) {
                    if (newValue == BatteryGuiStatus.ZeroBars || newValue == BatteryGuiStatus.BlinkingZeroBars) {
                        view.FindViewById<ImageView>(Resource.Id.imagebattery).Visibility = ViewStates.Visible;
                    } else {
                        view.FindViewById<ImageView>(Resource.Id.imagebattery).Visibility = ViewStates.Gone;
                    }
                } else {
                    view.FindViewById<ImageView>(Resource.Id.imagebattery).Visibility = ViewStates.Gone;

                }
            }));

            // On each robot status change, the visibility of every control button is recomputed
            // from DashBoardFacade. This overrides the immediate icon swap made by the play tap.
            bindings.Add(NotifyHelper.Subscribe(RobotManager.Instance.Scope)
                .ToProperty<RobotStatus?>((RobotScope context) => context.Data.RobotStatus)
                .OnUpdate((RobotStatus? newValue) => {
                    /* Update Play/Pause/Etc buttons visibility */

                    view.FindViewById<ImageView>(Resource.Id.btnPlay).Visibility =
                        DashBoardFacade.ShowPlay() ? ViewStates.Visible : ViewStates.Gone;

                    view.FindViewById<ImageView>(Resource.Id.btnPause).Visibility =
                        DashBoardFacade.ShowPause() ? ViewStates.Visible : ViewStates.Gone;

                    view.FindViewById<ImageView>(Resource.Id.btnHome).Visibility =
                        DashBoardFacade.ShowHome() ? ViewStates.Visible : ViewStates.Gone;

                    view.FindViewById<ImageView>(Resource.Id.iv_stop_cancel).Visibility =
                        DashBoardFacade.ShowCancel() ? ViewStates.Visible : ViewStates.Gone;

                    view.FindViewById<ImageView>(Resource.Id.btnCustomPlay).Visibility =
                        DashBoardFacade.ShowCustomPlay() ? ViewStates.Visible : ViewStates.Gone;

					//set image
					DashBoardFacade.ShowRobotPicture();


					Console.WriteLine("DashBoardFacade.ShowPause():" + DashBoardFacade.ShowPause().ToString());
                    Console.WriteLine("RobotStatus:" + RobotManager.Instance.Scope.Data.RobotStatus.ToString());

                }));
        // The firmware check starts when the robot becomes available for commands, except while
        // coming from onboarding.
        bindings.Add(NotifyHelper
            .Subscribe(RobotManager.Instance.Scope)
            .ToProperty<bool>((RobotScope context) => context.IsAvailableForCommands)
            .OnUpdate((bool newValue) => {

                if (SharedState.FromOnBoarding)
                    return; // Wait for sync to finish and check for firmware if needed

                if (newValue) {
                    this.CheckFirmwareUpgrade();
                }


            }));

    }

		/// <summary>
		/// When the cleaned areas change, the map is refreshed right away and the monthly total is
		/// logged a second later. This method is async void, so exceptions are caught and logged
		/// here rather than being thrown.
		/// </summary>
		async void CleanedAreasHandler_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			try
			{
				if (e.PropertyName == "CleanedAreas")
				{
					HandleUpdate(null);
					await Task.Delay(1000);
					HandleMonthTootalCleaning();
				}
			}
			catch (Exception ex) {
				//Ignore
				Console.WriteLine("CleanedAreasHandler_PropertyChanged:" + ex);
        	}
			

		}


	/// <summary>
	/// Returns early if already checked, if the battery is low or if the robot is in Pitstop.
	/// hasChecked is set before the await, so a second trigger during the check cannot start
	/// another one.
	/// </summary>
	async void CheckFirmwareUpgrade()
	{
        if (this.hasChecked)
            return; // Only do once when dashboard is displayed

        if (RobotManager.Instance.IsBatteryLow())
            return;

        if (RobotManager.Instance.Scope.Data.RobotStatus == RobotStatus.Pitstop)
            return;

        this.hasChecked = true;
		// The dashboard may have been left during the await, so the fragment must still be active
		// before the firmware activity is opened.
		bool continueFirmwareCheck = await SharedDataManager.TryCheckForFirmware();
	    if (continueFirmwareCheck)
	    {
	        if (!this.IsActive())
	            return; // If we have moved away from the dashboard while info message is displayed also do not try to go to firmware

            try
            {
                // If the firmware activity fails to start, the error is shown in an alert.
                this.StartActivity(new Intent(Context, typeof(TelsaRio.Droid.Controllers.LeftMenu.FirmwareUpgradeActivity)));
            }
            catch (Exception err)
            {
                AlertMessage.ShowError(this.Context, err);
            }
	    }
	}


    /// <summary>
    /// Undoes everything OnResume set up. subscribing is reset so the next OnResume subscribes
    /// again.
    /// </summary>
    public override void OnPause() {
        base.OnPause();

		subscribing = false;
		CleaningSessionsHandler.Instance.UnsubscribeAll();
		CleanedAreasHandler.Instance.PropertyChanged -= CleanedAreasHandler_PropertyChanged;


        // Each binding is disposed and the list is cleared, so the next OnResume starts from an
        // empty list.
        foreach (var binding in this.bindings) {
            binding.Dispose();
        }
        this.bindings.Clear();
    }

	/// <summary>
	/// Disposables for the RobotScope property bindings created in OnResume.
	/// </summary>
	List<IDisposable> bindings = new List<IDisposable>();

    void UpdateNextCleanText(string newValue)
    {
    }

	/// <summary>
	/// The status message shows only for a null or whitespace key. The maps icon is dimmed to half
	/// opacity when no cleanings exist.
	/// </summary>
	void HandleUpdatedCommandText(string key)
	{
		var textViewAboutCleanings = View.FindViewById<TextView>(Resource.Id.txtstatusmessage);
		textViewAboutCleanings.Visibility = String.IsNullOrWhiteSpace(key) ? ViewStates.Visible : ViewStates.Gone;
		ic_mapsactivity.Alpha = DashBoardFacade.AnyCleanings() ? 1: 0.5f;
	}



		/// <summary>
		/// Async void, so every failure is caught here and shown as an alert against the host
		/// activity.
		/// </summary>
		async void SendRobotCommand(CleaningCommand robotcommand)
		{
			try
			{
				await RobotManager.Instance.SendCommandThrows(robotcommand);
			}
			catch (Exception ex)
			{
                AlertMessage.ShowError(Activity, ex);
			}
		}


    /// <summary>
    /// Assigned in OnCreateView; HandleUpdatedCommandText changes its opacity.
    /// </summary>
    ImageView ic_mapsactivity;
}

}
