/*
 * Runs the robot dashboard screen: it inflates the home layout, wires the floating buttons to send
 * cleaning commands, and renders the live or most recent cleaning session as a map with zones,
 * charger and robot sprites. OnCreateView must run first, because every handler reads the `view`
 * and button fields it assigns and it hands the magnify factor and sprite bitmaps to MapHelper.
 * OnResume attaches the cleaning-session subscription, the cleaned-areas PropertyChanged handler
 * and a set of property bindings on the robot scope; these drive text, visibility, button state
 * and a one-time firmware check. OnPause detaches all of them and closes any open loading dialog,
 * so each resume starts clean.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Support.Design.Widget;
using Android.Support.V4.App;
using Android.Util;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using TelsaRio.Common;
using TelsaRio.Common.Common;
using TelsaRio.Common.CleaningSessions;
using Bratazo.Common.CleaningSessions;
using Bratazo.Common.Api;
using TelsaRio.Common.Functionallity;
using TelsaRio.Common.CleanedAreas;
using TelsaRio.Droid.Controllers.LeftMenu;
using Microsoft.AppCenter.Analytics;

namespace TelsaRio.Droid
{
    public class DashboardStatesFragment : Android.Support.V4.App.Fragment
    {
        /// <summary>
        /// Collects the disposables returned by every binding made in OnResume. OnPause disposes
        /// and clears them, so repeated resumes do not stack duplicate handlers.
        /// </summary>
        List<IDisposable> bindings = new List<IDisposable>();

        /// <summary>
        /// Set in OnCreateView to 2 on Lollipop and later, otherwise 1. MakeMap multiplies the map
        /// image size and the sprite scale by it.
        /// </summary>
        int magnifymap;
        ImageView ic_mapsactivity;
        BottomSheetBehavior bottomSheetBehavior;
        FloatingActionButton fabPlay;
        FloatingActionButton fabCustomPlay;
        FloatingActionButton fabPause;
        FloatingActionButton fabHome;
        FloatingActionButton fabCancel;
        LinearLayout sheet;
        View view;
        /// <summary>
        /// Loading dialog shown while a map image is being fetched, or null when none is open.
        /// ShowMap opens it only when it is null and dismisses it once the image fails or arrives,
        /// and OnPause dismisses it.
        /// </summary>
        ProgressDialog pd;

        public float _posX;
        public float _posY;

        public float _scaleFactor = 1.0f;

        /// <summary>
        /// Guards SubscribeMap so that HandleUpdate is registered only once per resume. OnPause
        /// resets it after unsubscribing.
        /// </summary>
        bool subscribing = false;

        /// <summary>
        /// Registered as the bottom sheet's callback and given a back reference to the fragment,
        /// but both overrides are empty, so sliding and state changes have no effect here.
        /// </summary>
        public class MyBottomSheetCallBack : BottomSheetBehavior.BottomSheetCallback
        {
            public DashboardStatesFragment backref;

            public override void OnSlide(View bottomSheet, float slideOffset)
            {
            }

            public override void OnStateChanged(View bottomSheet, int newState)
            {
            }
        }

        /// <summary>
        /// Sprite sources, decoded again on each OnCreateView and shared with MapHelper. MakeMap
        /// only reads them to make scaled copies, and it recycles those copies, never these.
        /// </summary>
        static Bitmap chargerOrg;
        static Bitmap robotInCharger;
        static Bitmap robotInMap;

        /// <summary>
        /// Copies the facade's total-area text into its label. It is called from HandleUpdate, from
        /// HandleUpdatedStatus, and one second after cleaned areas change. It needs `view`, so it
        /// only works after OnCreateView.
        /// </summary>
        void HandleMonthTootalCleaning()
        {
            var totalAreaText = DashBoardFacade.GetTotalAreaText();
            
            view.FindViewById<TextView>(Resource.Id.textTotalCleaningArea).Text = totalAreaText;

            System.Console.Write("HandleMonthTootalCleaning:" + totalAreaText);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            view = inflater.Inflate(Resource.Layout.home, container, false);

            sheet = view.FindViewById<LinearLayout>(Resource.Id.bottomSheet);
            // Hideable is false, so the user cannot swipe the sheet fully off screen.
            bottomSheetBehavior = BottomSheetBehavior.From(sheet);
            bottomSheetBehavior.Hideable = false;
            var mycallback = new MyBottomSheetCallBack();
            mycallback.backref = this;
            bottomSheetBehavior.SetBottomSheetCallback(mycallback);

            fabPlay = view.FindViewById<FloatingActionButton>(Resource.Id.fabPlay);
            fabCustomPlay = view.FindViewById<FloatingActionButton>(Resource.Id.fabCustomPlay);
            fabPause = view.FindViewById<FloatingActionButton>(Resource.Id.fabPause);
            fabHome = view.FindViewById<FloatingActionButton>(Resource.Id.fabHome);
            fabCancel = view.FindViewById<FloatingActionButton>(Resource.Id.fabCancel);

            fabPlay.Visibility = ViewStates.Visible;
            // Starting offsets in pixels: custom play sits 120 above its slot. Home moves up 320
            // when custom play is shown, so it clears that button, and 120 otherwise.
            // UpdateButtons reapplies the same rule.
            fabCustomPlay.Animate().TranslationY(-120);
            if (DashBoardFacade.ShowCustomPlay())
                fabHome.Animate().TranslationY(-320);
            else
                fabHome.Animate().TranslationY(-120);

            View cleaningAreaInfo = view.FindViewById<TextView>(Resource.Id.textCleaningArea);
            cleaningAreaInfo.Click += delegate 
            {
                // The detail alert appears only when the facade has a non-empty title. Otherwise
                // the tap does nothing.
                if (DashBoardFacade.ShowDetailCleaningCompleteTitelText().Length > 0)
                {
                    AlertMessage.Show(this.Activity, DashBoardFacade.ShowDetailCleaningCompleteTitelText(), DashBoardFacade.ShowDetailCleaningCompleteBodyText(), null);
                }
            };

            var MonthTootalCleaningArea = view.FindViewById<LinearLayout>(Resource.Id.showMonthTootalCleaning);
            MonthTootalCleaningArea.Click += delegate 
            {
                // History opens only when the current period has cleanings, and it receives the
                // period id under the "periodId" extra.
                if (DashBoardFacade.AnyCleaningsThisPeriod())
                {
                    var intent = new Intent(this.Context, typeof(HistoryActivity));
                    intent.PutExtra("periodId", DashBoardFacade.GetCurrentPeriod());
                    StartActivity(intent);
                }
            };

            var linearLayoutImage = view.FindViewById<LinearLayout>(Resource.Id.linearLayoutImage);
            linearLayoutImage.Click += delegate 
            {
                var intent = new Intent(this.Context, typeof(IMListActivity));
                // Started for a result with request code 0.
                StartActivityForResult(intent, 0);
            };

            var nextscheduleButton = view.FindViewById<LinearLayout>(Resource.Id.nextscheduleButton);
            nextscheduleButton.Click += delegate 
            {
                Analytics.TrackEvent("Next Schedule");

                var intent = new Intent(this.Context, typeof(ScheduleActivity));
                StartActivity(intent);
            };

            // The factor chosen here is also copied into MapHelper, so its drawing agrees with
            // MakeMap's canvas sizes.
            if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.Lollipop)
            {
				
                magnifymap = 2;
            }
            else
            {
                magnifymap = 1;
            }

			MapHelper.magnifymap = magnifymap;

            chargerOrg=BitmapFactory.DecodeResource(Application.Context.Resources, Resource.Drawable.tc_charger_organic_3);
            robotInCharger=BitmapFactory.DecodeResource(Application.Context.Resources, Resource.Drawable.gp_robot_blue);
			robotInMap=BitmapFactory.DecodeResource(Application.Context.Resources, Resource.Drawable.gp_robot_green);

			MapHelper.chargerOrg=chargerOrg;
			MapHelper.robotInCharger=robotInCharger;
			MapHelper.robotInMap=robotInMap;

			var RoundPoppinsFont = FontHelper.GetFontRegular(Activity.Assets);
			var RoundPoppinsBoldFont = FontHelper.GetFontSemiBold(Activity.Assets);
			var RoundPoppinsLightFont = FontHelper.GetFontLight(Activity.Assets);
            

            // Hides the last-clean views right away. HandleUpdate makes them visible again when
            // the next session update arrives with a session.
            fabPlay.Click += delegate {

                view.FindViewById<View>(Resource.Id.image_next_clean_bottom).Visibility = ViewStates.Invisible;
                view.FindViewById<View>(Resource.Id.textCleaningArea).Visibility = ViewStates.Invisible;
                view.FindViewById<View>(Resource.Id.image_last_clean_letter).Visibility = ViewStates.Invisible;

                SendRobotCommand(CleaningCommand.Play);
            };

            fabCustomPlay.Click += delegate
            {
                var intent = new Intent(Android.App.Application.Context, typeof(CustomPlayActivity));
                StartActivity(intent);
            };

            fabPause.Click += delegate 
            {
                SendRobotCommand(CleaningCommand.Pause);

                Analytics.TrackEvent("Fab:Play/Pause");
            };

            // The home button is repositioned and shown or hidden elsewhere (UpdateButtons and the
            // command-availability binding); here it only sends the command.
            fabHome.Click += delegate
            {
                Analytics.TrackEvent("Fab:Home");

                SendRobotCommand(CleaningCommand.Home);

            };
            fabCancel.Click += delegate
            {
                Analytics.TrackEvent("Fab:Stop");

                SendRobotCommand(CleaningCommand.Stop);
            };

            View robotName = view.FindViewById<TextView>(Resource.Id.textRobotName);
            // Handler attached but empty, so tapping the robot name does nothing.
            robotName.Click += delegate
            {
            };


            view.FindViewById<TextView>(Resource.Id.textRobotName).Typeface = RoundPoppinsBoldFont;


            ic_mapsactivity = view.FindViewById<ImageView>(Resource.Id.ic_mapsactivity);
            // Opens map history only if any cleaning exists. HandleUpdate dims this icon to 0.5
            // alpha in the same case where the tap is ignored.
            ic_mapsactivity.Click += delegate
            {
                if (DashBoardFacade.AnyCleanings())
                {

                    Analytics.TrackEvent("Show map");

                    
                    var intent = new Intent(this.Context, typeof(HistorySelectionActivity));
                    StartActivity(intent);

                }
            };

            View imageBattery = view.FindViewById<ImageView>(Resource.Id.image_battery_status);
            imageBattery.Click += delegate
            {
                AlertMessage.Show(this.Context, Language.Get("BatteryStatus"), Language.Get("BatteryStatus") + " " + RobotManager.Instance.Scope.Data.BatteryStatusAsText);
            };

            var toggle = view.FindViewById<ImageView>(Resource.Id.toolbar_image_menu);
            // The menu toggles only when the host activity is a DashboardMainActivity. With any
            // other host, the null-conditional makes the tap a no-op.
            toggle.Click += delegate 
            {
                (this.Activity as DashboardMainActivity)?.Toggle();
            };

            view.FindViewById<TextView>(Resource.Id.textCommandStatus).Typeface = RoundPoppinsBoldFont;
                view.FindViewById<TextView>(Resource.Id.text_upgrade_progress).Typeface = RoundPoppinsFont;

            
                view.FindViewById<TextView>(Resource.Id.textNoConnectionText).Typeface = RoundPoppinsBoldFont;
                view.FindViewById<TextView>(Resource.Id.textNoConnectionSubText).Typeface = RoundPoppinsFont;
           

            return view;
        }

        /// <summary>
        /// Fire-and-forget command sender for the button handlers. Any exception from
        /// SendCommandThrows is caught and shown as an error dialog instead of propagating out of
        /// the async void method.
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
        /// Builds the composite map bitmap. It decodes the image bytes scaled to fit 512x512,
        /// stretches them by magnifymap and centres them on a larger canvas with side margins. It
        /// then draws zones, then the charger or robot sprites, then any error symbol, and sets the
        /// result on imageMap. On Lollipop and later it can also animate the robot's position in
        /// imageRobot.
        /// </summary>
        void MakeMap(CleaningSession cleaning, byte[] arr, ImageView imageMap, ImageView imageRobot, int questionImage, int errorSharpImage = -1)
        {
			Bitmap bmp = Bitmap.CreateBitmap(1, 1, Bitmap.Config.Rgb565);

            try
            {
                // Forces a collection before the large bitmap allocations below and logs the free
                // memory reported by the Java runtime.
                GC.Collect();

                var mem = Java.Lang.Runtime.GetRuntime().FreeMemory();
                System.Console.WriteLine("AvailMem: {0} bytes", mem);

                // The returned options carry the source image's OutWidth and OutHeight. All canvas
                // sizes below come from these values, not from the scaled-down bitmap's own size.
                BitmapFactory.Options options = MapHelper.GetBitmapOptionsOfImageAsync(arr);

                // Load a scaled down version into memory
				Bitmap tempBitmap = MapHelper.LoadScaledDownBitmapForDisplayAsync(options, 512, 512, arr);


				// With magnifymap 2, the decoded image is stretched to twice the map's size so it
				// matches extendTopX and extendTopY.
				if (magnifymap != 1) {
					tempBitmap = Bitmap.CreateScaledBitmap(tempBitmap, options.OutWidth * magnifymap, options.OutHeight * magnifymap, false);
				}


				// Worked example: for a 400x300 image with magnifymap 2, the map area is 800x600.
				// With a scale factor of 0.1, the margins are 80 and 60 on each side, the canvas
				// is 960x720, and the map is drawn at (80,60).
				int extendTopX = options.OutWidth * magnifymap;
				int extendTopY = options.OutHeight * magnifymap;
    
				var scaleFactor = (float)cleaning.RobotScaleFactor();
                int extendSideX = (int)((float)extendTopX * scaleFactor);
				int extendSideY = (int)((float)extendTopY * scaleFactor);



				// Replaces the 1x1 placeholder. Margins are added on both sides so sprites near
				// the map edge still fit on the canvas.
				bmp = Bitmap.CreateBitmap( extendTopX + extendSideX * 2, extendTopY + extendSideY * 2, Bitmap.Config.Argb8888);

                Canvas tempCanvas = new Canvas (bmp);

				tempCanvas.DrawBitmap(tempBitmap, extendSideX, extendSideY, new Paint());


				MapHelper.DrawZones(tempCanvas, cleaning, extendTopX, extendSideX, extendSideY);



                // The charger is drawn only when the robot is away from its start position. At the
                // start position the robot-in-charger sprite stands for both.
                if (!cleaning.IsRobotAtStartPosition())
                {
                    var matrix = new Matrix();
                    // The sprite is scaled by the robot scale factor times magnifymap, so it grows
                    // together with the stretched map.
                    matrix.PostScale((float)cleaning.RobotScaleFactor() * magnifymap, (float)cleaning.RobotScaleFactor() * magnifymap);
                    Bitmap rotatedBitmap = Bitmap.CreateBitmap(chargerOrg, 0, 0, chargerOrg.Width, chargerOrg.Height, matrix, true);
					// The pose coordinates are multiplied by the map size, so they act as
					// fractions of it. X 0.5 with extendTopX 800 and extendSideX 80 places the
					// sprite centre at 480, and half the sprite width is subtracted to centre it
					// there.
					tempCanvas.DrawBitmap(rotatedBitmap, extendTopX * cleaning.ChargerPoseImageCoordinates.X+extendSideX - rotatedBitmap.Width/2, extendTopY*cleaning.ChargerPoseImageCoordinates.Y+extendSideY - rotatedBitmap.Height/2, new Paint());
                    // Only the scaled copy is recycled. The static chargerOrg stays usable for
                    // later maps.
                    rotatedBitmap.Recycle();
                    rotatedBitmap = null;
                }


                var matrixRobot = new Matrix();
                matrixRobot.PostScale((float)cleaning.RobotScaleFactor() * magnifymap, (float)cleaning.RobotScaleFactor() * magnifymap);
                // The robot is rotated only when there is no user error. With an error it is drawn
                // upright and a symbol is added on top.
                if (cleaning.RobotUserError == null)
                    matrixRobot.PostRotate(90 + cleaning.RobotPoseImageCoordinates.Theta * 57.32484f);

                Bitmap rotatedBitmapR;
                // The sprite choice follows the same start-position test used for the charger
                // above.
                if (cleaning.IsRobotAtStartPosition())
                    rotatedBitmapR = Bitmap.CreateBitmap(robotInCharger, 0, 0, robotInCharger.Width, robotInCharger.Height, matrixRobot, true);
                else
                    rotatedBitmapR = Bitmap.CreateBitmap(robotInMap, 0, 0, robotInMap.Width, robotInMap.Height, matrixRobot, true);

                tempCanvas.DrawBitmap(rotatedBitmapR, extendTopX * cleaning.RobotPoseImageCoordinates.X+extendSideX - rotatedBitmapR.Width/2, extendTopY*cleaning.RobotPoseImageCoordinates.Y+extendSideY - rotatedBitmapR.Height/2, new Paint());

				if (cleaning.RobotUserError != null)
                { 
					// DrawSymbol receives the robot bitmap and the same offsets, so it can place
					// the error image relative to the robot; errorSharpImage defaults to -1.
					MapHelper.DrawSymbol(cleaning, extendTopX, extendTopY, extendSideX, extendSideY, tempCanvas, rotatedBitmapR, errorSharpImage);
                }

				// The view keeps this bitmap, so it is not recycled here.
				imageMap.SetImageBitmap(bmp);

				// The position animation runs only for a session that is cleaning with a reliable
				// pose, on Lollipop or later, and when both imageRobot and tempBitmap exist.
				if (cleaning != null)
                    if (cleaning.IsRobotCleaning())
						if ( cleaning.IsRobotPoseReliable == true)
						{
							if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.Lollipop)
							{
								if (imageRobot != null)
								{
									if (tempBitmap != null)
									{
										// Animate position
										MapHelper.DrawAnimCircle(cleaning, imageRobot, tempBitmap, extendTopX, extendTopY, extendSideX, extendSideY);
									}
								}
							}
						}
					
                // Both working bitmaps are recycled only after the animation call, which is passed
                // tempBitmap.
                rotatedBitmapR.Recycle();
                rotatedBitmapR = null;


                tempBitmap.Recycle();
                tempBitmap = null;
            }

            catch (Exception ex)
            {
                // Exceptions are swallowed so a bad image cannot break the dashboard. They are
                // reported only for developer users, and the map view keeps its previous content.
                if (SharedDataManager.Instance.Data.IsDeveloper)
                {
                    PlatformSpecific.Instance.RayGunClientSendInBackground(ex, new List<string>() { "MakeMap" });
                }
            }
        }

        /// <summary>
        /// Picks what the map view shows from the cached image state for the session's id.
        /// </summary>
        void ShowMap(CleaningSession cleaning)
        {
            var scalePreview = view.FindViewById<SampleScaleImage.ScaleImageView>(Resource.Id.image_map);
            var imagePosition = view.FindViewById<ImageView>(Resource.Id.image_position);

            view.FindViewById<TextView>(Resource.Id.image_next_clean_letter).Text = cleaning.PersistentMapName();

            // Uses a different border drawable when the brand_name resource equals one specific
            // value.
            if (this.GetString(Resource.String.brand_name) == "LANNEREL")
            {
                scalePreview.SetBackgroundResource(Resource.Drawable.border_lannerel);
            }
			
			if (cleaning != null)
				if (cleaning.MapImageUrl != null)
				{
					// GetImage may return null. The null-conditional then makes the switch value
					// null, which falls into the default branch.
					var image = CleaningSessionsHandler.Instance.GetImage(cleaning.Id);
					switch (image?.State)
					{
						// The cached image can be Failed, Completed or Updating. Any other state, or
						// no cached image yet, leaves the view unchanged.
						case CachedImageStatus.failed:
							scalePreview.SetEnableZoom(false);
                            if (this.pd != null)
                                AlertMessage.Dismiss(ref this.pd);

							scalePreview.SetImageResource(Resource.Drawable.errorimage2);
							break;
						case CachedImageStatus.fetched:
                            if (this.pd != null)
                                AlertMessage.Dismiss(ref this.pd);
                            // ToArray copies the cached stream into the byte array that MakeMap
                            // decodes.
                            MakeMap(cleaning, image.ImageMemStream.ToArray(), scalePreview, imagePosition, Resource.Drawable.mapbackground, Resource.Drawable.errorsharp);
							break;
						case CachedImageStatus.fetching:
                            scalePreview.SetEnableZoom(false);
                            // The dialog is opened at most once while fetching. A later update
                            // that finds the image failed or fetched closes it.
                            if (this.pd == null)
                            {
                                this.pd = AlertMessage.ShowLoading(view.Context);
                            }
							break;
						default:
							break;
					}
				}
        }

        /// <summary>
        /// The update argument is not read; CleanedAreasHandler_PropertyChanged calls this method
        /// with null. It prefers the live session. Otherwise it takes the first session in the
        /// handler's list with AreaRaw above 0.1, so areas of 0.0, 0.05 and 3.2 select the third.
        /// </summary>
        void HandleUpdate(CleaningSessionsHandler.Update update)
        {
            var cleaningSession = CleaningSessionsHandler.Instance.LiveCleaningSession;
			if (cleaningSession == null)
			{
                if (CleaningSessionsHandler.Instance.CleaningSessions.Any(cs => cs.AreaRaw() > 0.1))
				{
					cleaningSession = CleaningSessionsHandler.Instance.CleaningSessions.First(cs => cs.AreaRaw() > 0.1);
				}
			}


            // If there are no cleanings or sessions, the no-connection layout is only touched
            // while the robot accepts commands. It is shown if RobotStatus is non-null and hidden
            // otherwise.
            if (DashBoardFacade.AnyCleanings() || CleaningSessionsHandler.Instance.CleaningSessions.Count > 0)
            {
                view.FindViewById<RelativeLayout>(Resource.Id.layoutNoConnection).Visibility = ViewStates.Gone;

                ShowCleaningText();

                if (cleaningSession != null)
                {
                    var scalePreview = view.FindViewById<SampleScaleImage.ScaleImageView>(Resource.Id.image_map);
                    view.FindViewById<View>(Resource.Id.image_next_clean_bottom).Visibility = ViewStates.Visible;
                    view.FindViewById<View>(Resource.Id.textCleaningArea).Visibility = ViewStates.Visible;

                    // A completed session is dimmed to half alpha and can be zoomed. A live one is
                    // shown at full alpha with zoom off.
                    if (cleaningSession.IsCompleted())
                    {
                        scalePreview.SetEnableZoom(true);
                        view.FindViewById<View>(Resource.Id.image_last_clean_letter).Visibility = ViewStates.Visible;
						view.FindViewById<View>(Resource.Id.textCleaningArea).Alpha = 0.5f;
						view.FindViewById<View>(Resource.Id.image_map).Alpha = 0.5f;
						view.FindViewById<View>(Resource.Id.image_next_clean_bottom).Alpha = 0.5f;
                    }
                    else
                    {
                        scalePreview.SetEnableZoom(false);
                        view.FindViewById<View>(Resource.Id.image_last_clean_letter).Visibility = ViewStates.Invisible;
						view.FindViewById<View>(Resource.Id.textCleaningArea).Alpha = 1;
						view.FindViewById<View>(Resource.Id.image_map).Alpha = 1;
						view.FindViewById<View>(Resource.Id.image_next_clean_bottom).Alpha = 1;
                    }

                    ShowMap(cleaningSession);
                }

                HandleMonthTootalCleaning();
            }
            else
            {
                if (RobotManager.Instance.Scope.IsAvailableForCommands)
                {
                    view.FindViewById<RelativeLayout>(Resource.Id.layoutNoConnection).Visibility = RobotManager.Instance.Scope.Data.RobotStatus != null ? ViewStates.Visible : ViewStates.Gone;
                }
            }



            // The map icon is dimmed when there are no cleanings, matching the check in its click
            // handler.
            ic_mapsactivity.Alpha = DashBoardFacade.AnyCleanings() ? 1.0f : 0.5f;

        }

        void ShowCleaningText()
        {
            // Reads through the fragment's View property, which returns the view that OnCreateView
            // produced, the same one held in `view`.
            TextView cleaningAreaInfo = ((TextView)View.FindViewById(Resource.Id.textCleaningArea));
            cleaningAreaInfo.Text = DashBoardFacade.ShowCleaningText();
        }
 
        void SubscribeMap()
        {   
            if (!subscribing)
            {
                CleaningSessionsHandler.Instance.Subscribe(HandleUpdate);
                subscribing = true;
            }
        }

        /// <summary>
        /// Reacts only to the "CleanedAreas" property. It refreshes everything at once, then
        /// refreshes the total area again after one second. Any exception, including one after the
        /// fragment has paused during the delay, is logged and dropped.
        /// </summary>
        async void CleanedAreasHandler_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            try {
                if (e.PropertyName == "CleanedAreas")
                {
                    HandleUpdate(null);
                    await System.Threading.Tasks.Task.Delay(1000);
                    HandleMonthTootalCleaning();
                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine("CleanedAreasHandler_PropertyChanged:"+ex);
            }
        }

        public override void OnResume()
        {



            base.OnResume();

            // Reset to the current time on every resume.
            RobotManager.Instance.Scope.firstNotAvailableTimeStamp = DateTime.Now;

            SubscribeMap();

            CleanedAreasHandler.Instance.PropertyChanged += CleanedAreasHandler_PropertyChanged;

            // Each binding projects one value from the robot scope and passes it to its OnUpdate
            // handler.
            bindings.Add(RobotManager.Instance.Scope.Subscribe()
                .ToProperty(context => context.RobotName)
                .OnUpdate(HandleUpdateRobotName));

            bindings.Add(RobotManager.Instance.Scope.Subscribe()
                .ToProperty(context => context.DashboardStatusTextKey)
                    .OnUpdate(HandleUpdatedStatus));

            // Two bindings feed HandleWarning. It ignores the value it receives and rereads the
            // error mode from the facade.
            bindings.Add(RobotManager.Instance.Scope.Subscribe()
                .ToProperty(context => RobotManager.Instance.Scope.IsProtocolIncompatible)
                    .OnUpdate(HandleWarning));


            bindings.Add(RobotManager.Instance.Scope.Subscribe()
                .ToProperty(context => RobotManager.Instance.Scope.Data.RobotStatus == RobotStatus.IncompatibleFirmwareVersion)
                    .OnUpdate(HandleWarning));

            bindings.Add(RobotManager.Instance.Scope.Subscribe()
                    .ToProperty(context => context.CleaningCommandTextKey)
                    .OnUpdate(HandleUpdatedCommandText));

            // Maps scope state to a code: 2 when available and sleeping, 1 when available, 0
            // otherwise. Only 2 changes the views: the star appears and the map and map name are
            // hidden. Codes 1 and 0 look the same.
            bindings.Add(RobotManager.Instance.Scope.Subscribe()
                     .ToProperty(context => { 
                        if (context.IsAvailable)
                        {
                            if (context.Data.RobotStatus == RobotStatus.Sleeping)
                            {
                                return 2;
                            }}


                        if (context.IsAvailable)
                            return 1;

                        return 0; })

                    .OnUpdate(newValue => {

                        var starImage = View.FindViewById(Resource.Id.image_star_next_clean);
                        var mapImage = View.FindViewById(Resource.Id.image_map);
                        var mapNameText = View.FindViewById(Resource.Id.image_next_clean_letter);

                        starImage.Visibility = newValue == 2 ? ViewStates.Visible : ViewStates.Gone;
                        mapImage.Visibility = newValue == 2 ? ViewStates.Gone : ViewStates.Visible;
                        mapNameText.Visibility = newValue == 2 ? ViewStates.Gone : ViewStates.Visible;

                    }));


            bindings.Add(RobotManager.Instance.Scope.Subscribe()
                     .ToProperty(context => context.BatteryGuiStatus)
                .OnUpdate(newValue => {

                    // Outside error mode, the battery icon shows only at zero bars or blinking
                    // zero bars. In error mode it is always hidden.
                    if (DashBoardFacade.ErrorMode() == false)
                    {
                        if (newValue == BatteryGuiStatus.ZeroBars || newValue == BatteryGuiStatus.BlinkingZeroBars)
                        {
                            view.FindViewById<ImageView>(Resource.Id.image_battery_status).Visibility = ViewStates.Visible;
                        }
                        else 
                        {
                            view.FindViewById<ImageView>(Resource.Id.image_battery_status).Visibility = ViewStates.Gone;
                        }
                    }
                    else
                    {
                        view.FindViewById<ImageView>(Resource.Id.image_battery_status).Visibility = ViewStates.Gone;
                    }

                }));

            bindings.Add(RobotManager.Instance.Scope.Subscribe()
                .ToProperty(context => context.NextCleanText)
                    .OnUpdate(UpdateNextCleanText));

            bindings.Add(RobotManager.Instance.Scope.Subscribe()
                .ToProperty(context => context.UpgradeProgress)
                    .OnUpdate(newValue => {

                        // The progress arrives as a fraction. 0.37 becomes 37, and the int cast
                        // truncates, so 0.999 becomes 99.
                        View.FindViewById<ProgressBar>(Resource.Id.progressBar_upgrade).Progress = (int)(newValue*100);

                    }));

            bindings.Add(RobotManager.Instance.Scope.Subscribe()
                .ToProperty(context => context.UpgradeProgressString)
                    .OnUpdate(newValue => {

                        View.FindViewById<TextView>(Resource.Id.text_upgrade_progress).Text = newValue;

                    }));

            // Changes to capabilities and to robot status both rerun UpdateButtons, because the
            // facade's Show* checks depend on them.
            bindings.Add(RobotManager.Instance.Scope.Subscribe()
                .ToProperty(context => context.Data.Capabilities)
                .OnUpdate(newValue =>
                {
                    UpdateButtons();
                }));

            bindings.Add(RobotManager.Instance.Scope.Subscribe()
                .ToProperty(context => context.Data.RobotStatus)
                .OnUpdate(newValue =>
                {
                    UpdateButtons();
                }));

            bindings.Add(RobotManager.Instance.Scope.Subscribe()
                .ToProperty(context => context.IsAvailableForCommands)
                    .OnUpdate(newValue => {

                        // All five buttons are enabled or disabled together, and drop to half
                        // alpha when disabled.
                        fabPlay.Enabled = newValue;
                        fabPlay.Alpha = newValue ? 1 : 0.5f;

                        fabCustomPlay.Enabled = newValue;
                        fabCustomPlay.Alpha = newValue ? 1 : 0.5f;

                        fabPause.Enabled = newValue;
                        fabPause.Alpha = newValue ? 1 : 0.5f;

                        fabHome.Enabled = newValue;
                        fabHome.Alpha = newValue ? 1 : 0.5f;

                        fabCancel.Enabled = newValue;
                        fabCancel.Alpha = newValue ? 1 : 0.5f;


                        if (DashBoardFacade.ShowHome())
                        {
                            if (DashBoardFacade.ShowCustomPlay())
                                fabHome.Animate().TranslationY(-320);
                            else
                                fabHome.Animate().TranslationY(-120);

                            fabHome.Visibility = ViewStates.Visible;
                        }
                        else
                        {
                            fabHome.Visibility = ViewStates.Gone;

                        }

                        // Returns before the firmware check when onboarding is the origin, so the
                        // check can only start here when the robot becomes available for commands
                        // outside that flow.
                        if (SharedState.FromOnBoarding)
                        {
                            return;
                        }

                        if (newValue == true)
                        {
                            CheckFirmwareUpgrade();
                        }


                    }));
        }

        /// <summary>
        /// Sets visibility from the facade's Show* checks and re-applies offsets. Play and pause
        /// share the +80 slot. Home and cancel each move to -320 when custom play is visible and to
        /// -120 otherwise.
        /// </summary>
        void UpdateButtons()
        {
            fabPlay.Visibility = DashBoardFacade.ShowPlay() ? ViewStates.Visible : ViewStates.Gone;
            fabPlay.Animate().TranslationY(80);

            fabPause.Animate().TranslationY(80);
            fabPause.Visibility = DashBoardFacade.ShowPause() ? ViewStates.Visible : ViewStates.Gone;

            Console.WriteLine("DashBoardFacade.ShowPause():" + DashBoardFacade.ShowPause().ToString());
            Console.WriteLine("RobotStatus:" + RobotManager.Instance.Scope.Data.RobotStatus.ToString());

            fabCustomPlay.Visibility = DashBoardFacade.ShowCustomPlay() ? ViewStates.Visible : ViewStates.Gone;
            fabCustomPlay.Animate().TranslationY(-120);

            if (DashBoardFacade.ShowHome())
            {
                if (DashBoardFacade.ShowCustomPlay())
                    fabHome.Animate().TranslationY(-320);
                else
                    fabHome.Animate().TranslationY(-120);

                fabHome.Visibility = ViewStates.Visible;
            }
            else
            {
                fabHome.Visibility = ViewStates.Gone;

            }
 
            if (DashBoardFacade.ShowCancel())
            {
                if (DashBoardFacade.ShowCustomPlay())
                    fabCancel.Animate().TranslationY(-320);
                else
                    fabCancel.Animate().TranslationY(-120);
                
                fabCancel.Visibility = ViewStates.Visible;
            }
            else
            {
                fabCancel.Visibility = ViewStates.Gone;
            }
        }
       
        public override void OnPause()
        {
            base.OnPause();

            // The flag is reset together with UnsubscribeAll, so the next OnResume subscribes
            // HandleUpdate again.
            subscribing = false;

            CleaningSessionsHandler.Instance.UnsubscribeAll();
            // No update would close the loading dialog now; ShowMap opens it again on resume.
            AlertMessage.Dismiss(ref this.pd);

            CleanedAreasHandler.Instance.PropertyChanged -= CleanedAreasHandler_PropertyChanged;

            // Disposing ends each binding made in OnResume. Clearing the list keeps the next
            // resume from disposing them twice.
            foreach (var binding in bindings)
            {
                binding.Dispose();
            }

            bindings.Clear();
        }

        void UpdateNextCleanText(string newValue)
        {
            View.FindViewById<TextView>(Resource.Id.textNextClean).Text = DashBoardFacade.NextCleanText();
        }

        /// <summary>
        /// The command status text is shown only when the key is null or whitespace and hidden
        /// otherwise. The map icon's alpha is refreshed in the same pass.
        /// </summary>
        void HandleUpdatedCommandText(string key)
        {
            var error = string.IsNullOrWhiteSpace(key);

            View.FindViewById<TextView>(Resource.Id.textCommandStatus).Visibility = error ? ViewStates.Visible : ViewStates.Gone;

            ic_mapsactivity.Alpha = DashBoardFacade.AnyCleanings() ? 1.0f : 0.5f;
        }

		static string lasthistorykey;
		/// <summary>
		/// Stores the latest key in the static field. An empty key shows the no-connection image,
		/// hides the status text and loads the no-connection texts. A non-empty key shows the
		/// status and hides the question icon. The final HandleWarning call can show that icon
		/// again in error mode.
		/// </summary>
		void HandleUpdatedStatus(string key)
		{
			if (lasthistorykey != key)
			{
				lasthistorykey = key;
			}

            HandleMonthTootalCleaning();

			if (string.IsNullOrEmpty(key))
			{
				view.FindViewById(Resource.Id.image_no_connection).Visibility = ViewStates.Visible;
				view.FindViewById(Resource.Id.textCommandStatus).Visibility = ViewStates.Invisible;
				view.FindViewById<TextView>(Resource.Id.textNoConnectionText).Text = Language.Get("NoConnection_Title");
				view.FindViewById<TextView>(Resource.Id.textNoConnectionSubText).Text = Language.Get("NoConnection_Body");
				view.FindViewById<RelativeLayout>(Resource.Id.layoutNoConnection).Visibility = ViewStates.Gone;
			}
			else
			{
				view.FindViewById<View>(Resource.Id.textCommandStatus).Visibility = ViewStates.Visible;
				view.FindViewById(Resource.Id.image_no_connection).Visibility = ViewStates.Gone;
				view.FindViewById<ImageView>(Resource.Id.image_question).Visibility = ViewStates.Gone;
			}

            View.FindViewById<TextView>(Resource.Id.textCommandStatus).Text = DashBoardFacade.GetStatusText(key);

			HandleWarning(true);
		}
															
        /// <summary>
        /// The argument is ignored; everything comes from the facade's ErrorMode. Error mode turns
        /// the status text red, shows the question icon and hides the battery icon.
        /// </summary>
        void HandleWarning(bool key)
        {
            if (DashBoardFacade.ErrorMode())
            {
                View.FindViewById<TextView>(Resource.Id.textCommandStatus).SetTextColor(Android.Graphics.Color.Red);
            
            }
            else
            {
                View.FindViewById<TextView>(Resource.Id.textCommandStatus).SetTextColor(this.Context.Resources.GetColor(Resource.Color.bar_text));
            }

            view.FindViewById<ImageView>(Resource.Id.image_question).Visibility = DashBoardFacade.ErrorMode() == true ? ViewStates.Visible : ViewStates.Gone;

			if (DashBoardFacade.ErrorMode()) 
			{ 
				view.FindViewById<ImageView>(Resource.Id.image_battery_status).Visibility = ViewStates.Gone;
			}

            // Removing the handler before adding it keeps exactly one subscription, even though
            // this method runs on every status or warning update.
            view.FindViewById<ImageView>(Resource.Id.image_question).Click -= warning_Click;
            view.FindViewById<ImageView>(Resource.Id.image_question).Click += warning_Click;

        }

        /// <summary>
        /// Builds the popup text from the protocol-incompatibility text plus a newline, followed by
        /// the localized text for the first message's error id. An id of 12 looks up "Error_12".
        /// With neither present, the popup shows an empty title and body.
        /// </summary>
        void warning_Click(object sender, EventArgs e)
        {
            string warningMessage = "";

            if (RobotManager.Instance.Scope.IsProtocolIncompatible)
            {
                warningMessage = warningMessage + RobotManager.Instance.Scope.IsProtocolIncompatibleText + "\n";
            }

            if (RobotManager.Instance.Scope.Data.MessageList != null && RobotManager.Instance.Scope.Data.MessageList.Messages.Any())
            { 
                warningMessage += Language.Get("Error_" + RobotManager.Instance.Scope.Data.MessageList.Messages[0].InternalErrorID.ToString());
            }

            PlatformSpecific.Instance.Popup("", warningMessage);
        }

        void HandleUpdateRobotName(string newValue)
        {
            View.FindViewById<TextView>(Resource.Id.textRobotName).Text = newValue;
        }
       
        /// <summary>
        /// Set only when a firmware check actually starts, and never cleared here, so each fragment
        /// instance checks at most once. Early returns for low battery or sleeping leave it false,
        /// so a later availability change can retry.
        /// </summary>
        bool hasChecked = false;

        async void CheckFirmwareUpgrade()
        {
            if (hasChecked)
            {
                return;
            }

            if (RobotManager.Instance.IsBatteryLow())
            {
                return;
            }

            if (RobotManager.Instance.Scope.Data.RobotStatus == RobotStatus.Sleeping)
            {
                return;
            }

            hasChecked = true;

            bool hasFirmwareUpgrade = await SharedDataManager.TryCheckForFirmware();

            if (hasFirmwareUpgrade)
            {
                // The fragment may have become inactive while the check was awaited, so the
                // upgrade screen is started only if it is still active.
                if (!this.IsActive())
                    return;
                
                try
                {
                    Intent intent = new Intent(this.Context, typeof(FirmwareUpgradeActivity));
                    StartActivity(intent);
                }
                catch (Exception exc)
                {
                    AlertMessage.ShowError(this.Context, exc);
                }
            }
        }
    }
}
