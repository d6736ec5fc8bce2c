/*
 * Builds one pager card for a single cleaning session: OnCreateView inflates the card layout and,
 * when a session was given, fills in the date and time, the map area and the status text with its
 * statistics. The robot, robot-in-charger and charger pictures are decoded once into static
 * bitmaps that every card shares. MakeMap composes a map from raw image bytes in this order: read
 * the size, decode a downsampled copy, scale it up on Lollipop and later, pad it with a margin,
 * then draw the charger, the robot and status symbols, and while cleaning a pulsing ring in a
 * second view.
 */
using System;
using System.Collections.Generic;
using Android.Animation;
using Android.App;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Support.V4.App;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using Bratazo.Common.CleaningSessions;
using TelsaRio.Common.CleaningSessions;
using TelsaRio.Droid;
using Console = System.Console;
using Environment = Android.OS.Environment;
using File = System.IO.File;
using TelsaRio.Common.Functionallity;
using System.Collections.Concurrent;
using TelsaRio.Common.Common;

namespace ViewPagerIndicator
{
	/// <summary>
	/// Each instance shows the session it was built with, and the adapter builds a new one for
	/// every page it asks for.
	/// </summary>
	class MapFragment : Android.Support.V4.App.Fragment
    {
        /// <summary>
        /// Decoded at resource size once per process and shared by all cards; MakeMap draws scaled
        /// copies of them and recycles those copies, not these.
        /// </summary>
        static Bitmap chargerOrg;
        static Bitmap robotInCharger;
        static Bitmap robotInMap;

        /// <summary>
        /// Stays null when no session is passed, and OnCreateView then leaves the inflated layout
        /// as it is.
        /// </summary>
        private CleaningSession thiscleaningSession;
        /// <summary>
        /// Either 1 or 2, set once in the constructor; it multiplies the map size, every marker
        /// scale and the ring radii.
        /// </summary>
        int magnifymap;

        /// <summary>
        /// Uses the application context, so the bitmaps are loaded the first time the class is
        /// used, before any card is attached to an activity.
        /// </summary>
        static MapFragment()
        {
            //原始大小
            chargerOrg = BitmapFactory.DecodeResource(Application.Context.Resources, Resource.Drawable.charger_base);
            robotInCharger = BitmapFactory.DecodeResource(Application.Context.Resources, Resource.Drawable.robot_charger_map);
            robotInMap = BitmapFactory.DecodeResource(Application.Context.Resources, Resource.Drawable.robot_robotmap_new);
        }

        /// <summary>
        /// The fragment manager makes a card again after rotation or a restore with no session;
        /// it then shows the bare layout, as OnCreateView does for a null session.
        /// </summary>
        public MapFragment() : this(null, null)
        {
        }

        /// <summary>
        /// 增加一个缓存大小的参数
        /// </summary>
        /// <param name="cleaningSession"></param>
        /// <param name="adapter"></param>
		public MapFragment(CleaningSession cleaningSession,MapFragmentAdapter adapter)
        {

            if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.Lollipop)
            {
                // Set Map Resize 2x for material design devices
                magnifymap = 2;
            }
            else
            {
                magnifymap = 1;
            }

            if (cleaningSession != null)
            {
                thiscleaningSession = cleaningSession;
            }
        }
		//获取图片的“长”，“宽”信息，因为这个时候图片没有准备好，加载图片的模式设置为只加载边界大小，
		private BitmapFactory.Options GetBitmapOptionsOfImageAsync(byte[] arr)
		{
			// With InJustDecodeBounds set, DecodeByteArray allocates no pixels and only fills
			// OutWidth and OutHeight; the same options object goes on to
			// LoadScaledDownBitmapForDisplayAsync, which needs those sizes.
			BitmapFactory.Options options = new BitmapFactory.Options();
			options.InJustDecodeBounds = true;
			BitmapFactory.DecodeByteArray(arr, 0, arr.Length, options);
			int imageHeight = options.OutHeight;
			int imageWidth = options.OutWidth;
			return options;
		}
		//计算 降采样抽样比率
		public static int CalculateInSampleSize(BitmapFactory.Options options, int reqWidth, int reqHeight)
		{
			// Raw height and width of image
			float height = options.OutHeight;
			float width = options.OutWidth;
			// Doubles while halving the image still leaves both sides above the request. Example:
			// 2048x2048 against 512x512 gives halves of 1024; 1024/1 > 512 so it becomes 2, 1024/2
			// is not > 512, so 2 is returned and the decode is 1024x1024. If either half is
			// already at or below the request it stays 1, e.g. 1000x300 returns 1.
			double inSampleSize = 1d;

			if (height > reqHeight || width > reqWidth)
			{
				int halfHeight = (int)(height / 2);
				int halfWidth = (int)(width / 2);
				// Calculate the largest inSampleSize value that is a power of 2 and keeps both
				// height and width larger than the requested height and width.
				while ((halfHeight / inSampleSize) > reqHeight && (halfWidth / inSampleSize) > reqWidth)
				{
					inSampleSize *= 2;
				}
			}
			// The double only ever holds powers of two, so the cast loses nothing.
			return (int)inSampleSize;
		}
		//加载降采样之后的图片
		public Bitmap LoadScaledDownBitmapForDisplayAsync(Resources res, BitmapFactory.Options options, int reqWidth, int reqHeight, byte[] arr)
		{
			// Calculate inSampleSize
			options.InSampleSize = CalculateInSampleSize(options, reqWidth, reqHeight);
			// Decode bitmap with inSampleSize set
			options.InJustDecodeBounds = false;
			// Turning InJustDecodeBounds off is what makes this call return pixels; the decode
			// also overwrites OutWidth and OutHeight with the downsampled size, which MakeMap
			// reads afterwards.
			return BitmapFactory.DecodeByteArray(arr, 0, arr.Length, options);
		}

        private void MakeMap(CleaningSession cleaning, byte[] arr,ImageView imageMap, ImageView imageRobot)
        {
			// A 1x1 placeholder keeps map non-null; it is replaced by the padded bitmap once the
			// sizes are known.
			Bitmap map = Bitmap.CreateBitmap(1, 1, Bitmap.Config.Rgb565);
			try
			{
				System.GC.Collect();
				// Logs the Java heap's free bytes right after a forced collection, ahead of the
				// large bitmap allocations below.
				long availMemory= Java.Lang.Runtime.GetRuntime().FreeMemory();       
				System.Console.WriteLine("AvailMem: {0} bytes", availMemory);
				// need to decode bitmap size
				BitmapFactory.Options options = GetBitmapOptionsOfImageAsync(arr);
				// Downsamples by a power of two toward 512x512; a 2048-pixel map decodes at 1024.
				var pic2 = LoadScaledDownBitmapForDisplayAsync(
					  base.Resources, //Resources
					  options, //Bitmap Factory Options
					  512, //Sizing: Required Width
					  512, //Sizing: Required Height
					  arr);// Image in Byte[]

				if (magnifymap != 1)
				{
					// Stretches to a fixed square of 512 times the factor without filtering,
					// whatever the decoded aspect ratio.
					pic2 = Bitmap.CreateScaledBitmap(pic2, 512 * magnifymap, 512 * magnifymap, false);
				}

				// These come from the options after the real decode, so they are the downsampled
				// size times magnifymap; marker positions are fractions of this area.
				int width = options.OutWidth * magnifymap;
				int height = options.OutHeight * magnifymap;

				//因为对于大图，路径之类的，还是显示绘制的原始大小，为了方便，将边界扩大1/scaleFactor倍，
				float scaleFactor = (float)cleaning.RobotScaleFactor();
				// A margin of scaleFactor times the map size goes on every side so markers near an
				// edge are not cut off; e.g. a 1024-pixel map with factor 0.05 gets 51 pixels each
				// side and a 1126-pixel canvas.
				int margWidth = (int)(width * scaleFactor);
				int margHeight = (int)(height * scaleFactor);
				map = Bitmap.CreateBitmap(width + margWidth * 2, height + margHeight * 2, Bitmap.Config.Argb8888);
				Canvas canvas = new Canvas(map);
				// The map sits at the margin offset, so every later position adds margWidth and
				// margHeight.
				canvas.DrawBitmap(pic2, margWidth, margHeight, new Paint());

				//画充电座 过滤掉充电座在扫描位置的情况 
				if (!cleaning.IsRobotAtStartPosition())
				{
					// At the start position the robot-in-charger picture stands for both, so the
					// separate charger is skipped; otherwise the charger is scaled like the robot.
					Matrix matrixCharger = new Matrix();
					matrixCharger.PostScale((float)(cleaning.RobotScaleFactor()) * magnifymap, (float)(cleaning.RobotScaleFactor()) * magnifymap);
					// Charger coordinates are fractions of the map; subtracting half the scaled
					// picture centres it, e.g. X 0.5 on a 1024 map with margin 51 and a 40-pixel
					// charger puts its left edge at 543.
					var chargerResized = Bitmap.CreateBitmap(chargerOrg, 0, 0, chargerOrg.Width, chargerOrg.Height, matrixCharger, true);
					//画图中的充电器位置
					//向左向上偏移图片半个宽度
					canvas.DrawBitmap(chargerResized, width * cleaning.ChargerPoseImageCoordinates.X + margWidth - chargerResized.Width / 2,
							height * cleaning.ChargerPoseImageCoordinates.Y + margHeight - chargerResized.Height / 2,
							new Paint());
					// Frees the temporary copy's pixel memory now that it is drawn into the
					// canvas.
					chargerResized.Recycle();
					chargerResized = null;
				}

				//画机器人
				Matrix matrix = new Matrix();
				// Scale is applied first, then rotation about the origin; CreateBitmap with this
				// matrix returns a bitmap sized to the rotated bounds, which is why the centring
				// below uses resized rather than the source size.
				matrix.PostScale((float)(cleaning.RobotScaleFactor()) * magnifymap, (float)(cleaning.RobotScaleFactor()) * magnifymap);
				if (cleaning.RobotUserError == null)
				{
					// Theta is treated as radians (180/3.14 approximates degrees per radian) plus
					// a fixed 90 degrees; e.g. 1.57 gives about 180. With a user error the robot
					// is drawn unrotated.
					matrix.PostRotate(90 + cleaning.RobotPoseImageCoordinates.Theta * (180 / 3.14f));
				}
				Bitmap resized;

				//如果位于充电位置
				if (cleaning.IsRobotAtStartPosition())
				{
					resized = Bitmap.CreateBitmap(robotInCharger, 0, 0, robotInCharger.Width, robotInCharger.Height, matrix, true);

				}
				else
				{
					resized = Bitmap.CreateBitmap(robotInMap, 0, 0, robotInMap.Width, robotInMap.Height, matrix, true);
				}

				canvas.DrawBitmap(resized,
					(width * cleaning.RobotPoseImageCoordinates.X) + margWidth - resized.Width / 2,
					(height * cleaning.RobotPoseImageCoordinates.Y) + margHeight - resized.Height / 2,
					new Paint());

				if (cleaning.IsRobotPoseReliable == false)//如果定位不可靠
				{
					// Both symbols are drawn, at the same spot, when the pose is unreliable and
					// there is an error.
					DrawSymbol(cleaning, width, height, margWidth, margHeight, canvas, resized, Resource.Drawable.question_mark_big);
				}
				
				if (cleaning.RobotUserError != null)//Error状态
				{
					DrawSymbol(cleaning, width, height, margWidth, margHeight, canvas, resized, Resource.Drawable.exclamation_mark_big);
				}

				// The composed map goes to imageMap; the ring overlay goes to the separate
				// imageRobot view on top of it.
				imageMap.SetImageBitmap(map);
				// The pulsing ring needs all three: active cleaning, a reliable pose and Lollipop
				// or later.
				if (cleaning.IsRobotCleaning())
				{
					if (cleaning.IsRobotPoseReliable == true)
					{
						if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.Lollipop)
						{
							DrawAnimCircle(cleaning, imageRobot, pic2, width, height, margWidth, margHeight);
						}
					}
					
				}
				// Only the temporary bitmaps are recycled; map stays alive because imageMap now
				// shows it.
				resized.Recycle();
				resized = null;

				pic2.Recycle();
				pic2 = null;
			}
			catch (Exception ex)
			{
				// Failures are reported only for developer users and otherwise dropped, leaving
				// the image views as they were.
				if (SharedDataManager.Instance.Data.IsDeveloper)
					PlatformSpecific.Instance.RayGunClientSendInBackground(ex, new List<string>()
						{
							"MakeMap"
						});
			}
		}

        /// <summary>
        /// Draws two green outline rings on a transparent bitmap the size of the padded map and
        /// fades the view holding it in and out without end.
        /// </summary>
        private void DrawAnimCircle(CleaningSession cleaning, ImageView imageRobot, Bitmap source, int sourceWidth, int sourceHeight, int margWidth, int margHeight)
        {
            
            Bitmap dest = Bitmap.CreateBitmap(sourceWidth + margWidth * 2, sourceHeight + margHeight * 2, Bitmap.Config.Argb8888);
            Canvas canvas = new Canvas(dest);
            // The centre uses the source bitmap's own size plus the margin.
            float x = (source.Width * cleaning.RobotPoseImageCoordinates.X) + margWidth;
            float y = (source.Height * cleaning.RobotPoseImageCoordinates.Y) + margHeight;
            Paint strokePaint = new Paint();
            strokePaint.SetStyle(Paint.Style.Stroke);
            strokePaint.AntiAlias = true;
            strokePaint.StrokeWidth = 3;
            strokePaint.Color = Color.Green;

            // Radii are 0.6 and 0.7 of the scaled robot sprite's unrotated width; e.g. a 100-pixel
            // sprite, factor 0.1 and magnifymap 2 give 12 and 14 pixels.
            float radius = robotInMap.Width * (float)(cleaning.RobotScaleFactor()) * magnifymap * 0.6f;//robot圆半径0.6
            canvas.DrawCircle(x, y, radius, strokePaint);

            float radius2 = robotInMap.Width * (float)(cleaning.RobotScaleFactor()) * magnifymap * 0.7f;//robot圆半径0.7
            canvas.DrawCircle(x, y, radius2, strokePaint);

            imageRobot.SetImageBitmap(dest);
            imageRobot.BringToFront();
            // Alpha runs from 0 to 1 over 1400 ms, then back, repeating forever, so one full pulse
            // takes 2.8 seconds.
            ObjectAnimator anim = ObjectAnimator.OfFloat(imageRobot, "alpha", 0.0f, 1.0f);//透明度
            anim.RepeatCount = ValueAnimator.Infinite;
            anim.SetDuration(1400);
            anim.RepeatMode = ValueAnimatorRepeatMode.Reverse;

            anim.Start();
        }

        /// <summary>
        /// Save Map to storage (for debug use only) ref http://forums.xamarin.com/discussion/15643/android-bitmap-saving-to-external-sd-card
        /// </summary>
        /// <param name="bitmap"></param>
        /// <param name="fileName"></param>
        private void SaveBitmapToFile(Bitmap bitmap, string fileName)
        {
            // Writes the bitmap as PNG into a maps folder on external storage, creating the folder
            // if needed and overwriting a file of the same name; the quality value has no effect
            // on PNG.
            Java.IO.File externalPath = Environment.ExternalStorageDirectory;
            string exPath = System.IO.Path.Combine(externalPath.Path, "maps");

            System.IO.Directory.CreateDirectory(exPath);
            exPath = System.IO.Path.Combine(exPath, fileName);
            using (var os = new System.IO.FileStream(exPath, System.IO.FileMode.Create))
            {
                bitmap.Compress(Bitmap.CompressFormat.Png, 100, os);
            }
        }

        private void DrawSymbol(CleaningSession cleaning, int sourceWidth, int sourceHeight, int margWidth, int margHeight, Canvas canvas, Bitmap robot, int symbolid)
        {
            Matrix matrixquestion = new Matrix();
            // Symbols are three quarters of the robot's scale.
            matrixquestion.PostScale((float)(cleaning.RobotScaleFactor()) * 0.75f * magnifymap, (float)(cleaning.RobotScaleFactor()) * 0.75f * magnifymap);
            Bitmap symbol;

            // The symbol is decoded from resources on every call.
            symbol = BitmapFactory.DecodeResource(Application.Context.Resources, symbolid);
            
            symbol = Bitmap.CreateBitmap(symbol, 0, 0, symbol.Width, symbol.Height, matrixquestion, true);

            // The symbol's top-left goes 0.7 of the robot bitmap's size up and left of the robot
            // centre, past the robot's own top-left corner.
            canvas.DrawBitmap(symbol,
                (sourceWidth * cleaning.RobotPoseImageCoordinates.X) + margWidth - (robot.Width * 0.7f),
                (sourceHeight * cleaning.RobotPoseImageCoordinates.Y) + margHeight - (robot.Height * 0.7f),
                new Paint());
        }

        private void ShowMap(CleaningSession cleaning, View view)
        {
            ImageView imageMap = view.FindViewById<ImageView>(Resource.Id.imageMap);
            ImageView imageRobot = view.FindViewById<ImageView>(Resource.Id.imageRobot);
            // Only a session with a map URL looks at the cached image state; the others show a
            // fixed picture for lost location or no map.
            if (cleaning.MapImageUrl != null)
            {
                var metrics = imageMap.Context.Resources.DisplayMetrics;
                imageMap.Visibility = ViewStates.Visible;
                // A missing cache entry gives a null state and falls to default, returning like
                // failed or invalid, so imageMap is visible but keeps the layout's own image.
                switch (CleaningSessionsHandler.Instance.GetImage(cleaning.Id)?.State)
                {
                    case CachedImageStatus.failed:
                    case CachedImageStatus.invalid:
                        return;

                    case CachedImageStatus.fetching:
                        // While the image is still fetching, a pulsing placeholder is shown.
                        imageMap.SetImageResource(Resource.Drawable.AnimationLeftBluePulse);
                        var anim = AnimationUtils.LoadAnimation(
                            Android.App.Application.Context, Resource.Animation.Pulse);
                        imageMap.StartAnimation(anim);
                        break;

                    case CachedImageStatus.fetched:
                        imageMap.SetImageResource(Resource.Drawable.no_loc);
                        break;

                    default:
                        return;
                }
               
            }
            else if (cleaning.MessageType == CleaningSessionMessageType.NotReliable)
            {
                imageMap.SetImageResource(Resource.Drawable.lost_location);
                imageMap.Visibility = ViewStates.Visible;
            }
            else
            {
                imageMap.SetImageResource(Resource.Drawable.no_map_available);
                imageMap.Visibility = ViewStates.Visible;
            }
        }

	    private void ShowDateAndTime(CleaningSession cleaning, View view)
		{
			// A missing view or a failing text call is swallowed, so the other parts of the card
			// are still filled.
			try
			{
				// Both date and time are filled only when the session allows it.
				if (cleaning.DisplayDateTime())
				{
					var timeText = view.FindViewById<TextView>(Resource.Id.textTimeCleaning);

					timeText.Text = cleaning.LocalizedTimeText();
				

				var dateText = view.FindViewById<TextView>(Resource.Id.textDateCleaning);

				dateText.Text = cleaning.LocalizedDateText();
				}
			}
			catch (Exception)
			{
			}
        }

        private void ShowProperty(CleaningSession cleaning, View view)
        {
		    try
			{
			   
            // The message text is set first, so even an unreliable session shows its message.
            TextView property = view.FindViewById<TextView>(Resource.Id.textProperty);

            property.Text = cleaning.MessageText();
            LinearLayout cleaningStats = view.FindViewById<LinearLayout>(Resource.Id.cleaningStats);

             if (cleaning.MessageType == CleaningSessionMessageType.NotReliable)
             {
                    // Invisible rather than Gone keeps the stats block's space in the layout;
                    // returning here leaves duration, pit stops and area unset.
                    cleaningStats.Visibility = ViewStates.Invisible;
                    return;
             }
                TextView duration = view.FindViewById<TextView>(Resource.Id.textDuration);
             duration.Text = cleaning.LocalizedCleaningDurationText();
			 TextView stops = view.FindViewById<TextView>(Resource.Id.textPitstops);

            stops.Text = cleaning.LocalizedPitstopsText();
            // Without an area value the layout's own area text is left as is.
            if (cleaning.AreaCovered.HasValue)
            {
					TextView area = view.FindViewById<TextView>(Resource.Id.textArea);
					area.Text = cleaning.LocalizedAreaText();
            }
			}
			catch (Exception)
			{
			}
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = null;
            try
            {
                // Inflates through the activity's inflater instead of the one passed in, without
                // attaching to container, because the pager adds the view itself.
                view = LayoutInflater.From(this.Activity).Inflate(Resource.Layout.cardview_map, container, false);
                
                // An exception in ShowMap skips ShowProperty, since only this method's catch
                // covers it; if inflation fails, view stays null and null is returned.
                if (thiscleaningSession != null)
                {
                    ShowDateAndTime(thiscleaningSession, view);
                    ShowMap(thiscleaningSession, view);
                    ShowProperty(thiscleaningSession, view);
                }

            }
            catch (Exception)
            {
            }
            return view;
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            // Only the base state is saved; the session is not, so a restored card comes back
            // through the parameterless constructor.
            base.OnSaveInstanceState(outState);
        }
    }

}
