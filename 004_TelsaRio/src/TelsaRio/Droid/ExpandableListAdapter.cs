/*
 * Feeds an ExpandableListView of cleaning runs for one period. Each group row splits its header
 * string on '|' into a left and a right text, and each child row shows the run's headline,
 * duration, area, map name and a map picture. The caller supplies the header strings and the
 * per-header child lists, but child rows fetch their run again from
 * HistoryDetailFacade.GetCleaningForPeriod by group position, so the headers must be built in that
 * same order. MakeMap composes the picture from downloaded map bytes on a padded canvas, adding
 * zones, a charger marker and a robot marker. The marker bitmaps are decoded in the constructor
 * into static fields that every instance shares.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Android.App;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using Bratazo.Common.Api.CleanedArea;
using Bratazo.Common.CleaningSessions;
using TelsaRio.Common;
using TelsaRio.Common.CleanedAreas;
using TelsaRio.Common.CleaningSessions;
using TelsaRio.Common.Common;
using TelsaRio.Common.Functionallity;
namespace TelsaRio.Droid
{
    /// <summary>
    /// Rows are reused through holder objects kept in each view's Tag, so a recycled row is rebound
    /// rather than inflated again.
    /// </summary>
    class ExpandableListAdapter : BaseExpandableListAdapter
    {
        Activity _context;
        /// <summary>
        /// Group keys: GetGroup returns these strings, and GetGroupView splits them on '|'.
        /// </summary>
        List<string> _listDataHeader;
        /// <summary>
        /// Maps a header string to its children; a header with no entry counts as having zero
        /// children.
        /// </summary>
        Dictionary<string, List<string>> _listDataChild;

        /// <summary>
        /// Passed to HistoryDetailFacade on every child bind to look up the run behind a group.
        /// </summary>
        string _periodId;
        Typeface tf;
        /// <summary>
        /// Multiplier for the map's full size, set in the constructor: 2 on Lollipop and later, 1
        /// before.
        /// </summary>
        int magnifymap = 0;

        /// <summary>
        /// Static, so constructing a new adapter replaces the bitmaps that every existing instance
        /// draws with.
        /// </summary>
        static Bitmap chargerOrg;
        static Bitmap robotInCharger;
        static Bitmap robotInMap;

        private class HeaderViewHolder : Java.Lang.Object
        {
            public TextView ListHeader { get; set; }
            public TextView ListHeaderRight { get; set; }
            public ImageView indicator { get; set; }
        }

        private class ChildViewHolder : Java.Lang.Object
        {
            public TextView CleaningMessage { get; set; }
            public TextView CleaningTime { get; set; }
            public TextView CleaningArea { get; set; }
            public TextView MapName { get; set; }
            public ImageView imageMap { get; set; }
            /// <summary>
            /// Id of the run currently bound to this row; the fetch callback in ShowMap compares
            /// against it to tell whether the row was reused.
            /// </summary>
            public string CleaningId { get; set; }
        }

        public ExpandableListAdapter(Activity context, List<string> listDataHeader,
            Dictionary<string, List<string>> listChildData, string periodId)
        {
            _context = context;
            _listDataHeader = listDataHeader;
            _listDataChild = listChildData;
            _periodId = periodId;

            // Example: on a Lollipop device a 512x300 map is drawn at 1024x600, while an older
            // device keeps 512x300.
            if (Android.OS.Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
            {
                magnifymap = 2;
            }
            else
            {
                magnifymap = 1;
            }

            tf = FontHelper.GetFontRegular(Application.Context.Assets);
            // Decoded on every adapter construction and never recycled here, because MakeMap reads
            // these as sources for its scaled copies.
            chargerOrg = BitmapFactory.DecodeResource(Application.Context.Resources,
                Resource.Drawable.Docking);

            robotInCharger = BitmapFactory.DecodeResource(Application.Context.Resources,
                Resource.Drawable.robotInCharger);
            robotInMap = BitmapFactory.DecodeResource(Application.Context.Resources,
                Resource.Drawable.robotInMap);
        }

        public override Java.Lang.Object GetChild(int groupPosition, int childPosition)
        {
            // Child strings convert implicitly to Java.Lang.Object; an unknown header or position
            // throws rather than returning null.
            return _listDataChild[_listDataHeader[groupPosition]][childPosition];

        }


        public override long GetChildId(int groupPosition, int childPosition)
		{
            // Ids are positions inside the group, so they repeat across groups, which is why
            // HasStableIds reports false.
            return childPosition;
        }

        /// <summary>
        /// Expects options already filled by a bounds-only decode, since the sample size is
        /// computed from OutWidth and OutHeight. With a sample size of 2, Android decodes a
        /// 1024x1024 image at 512x512.
        /// </summary>
        public Android.Graphics.Bitmap LoadScaledDownBitmapForDisplayAsync(BitmapFactory.Options options, int reqWidth, int reqHeight, byte[] arr)
        {
            options.InSampleSize =
                MapHelper.CalculateInSampleSize(options, reqWidth, reqHeight);
            options.InJustDecodeBounds = false;

            return BitmapFactory.DecodeByteArray(arr, 0, arr.Length, options);
        }

        /// <summary>
        /// Any exception thrown while composing leaves imageMap unchanged and is only reported, and
        /// only for developer users.
        /// </summary>
        void MakeMap(CleaningSession cleaning, byte[] arr, ImageView imageMap, ImageView imageRobot)
        {
            // Gives the variable a value before the try block; it is replaced once the real canvas
            // size is known.
            var finalbitmap = Bitmap.CreateBitmap(1, 1, Bitmap.Config.Rgb565);

            try
            {
                Java.Lang.Runtime runtime = Java.Lang.Runtime.GetRuntime();
                // Forces a collection before the large decode and logs the free Java heap.
                System.GC.Collect();
                long AvailMem = runtime.FreeMemory();
                Console.WriteLine("AvailMem: {0} bytes", AvailMem);

                // The options come from a bounds-only read, so OutWidth and OutHeight keep the
                // full image size even after the sampled decode.
                var bitmapOptions = MapHelper.GetBitmapOptionsOfImageAsync(arr);
                Bitmap groundBitmap = LoadScaledDownBitmapForDisplayAsync(bitmapOptions, 512, 512, arr);

                if (magnifymap != 1)
                {
                    // With magnify 2, the sampled bitmap is stretched to twice the full bounds,
                    // not to twice its own sampled size.
                    groundBitmap = Bitmap.CreateScaledBitmap(groundBitmap, bitmapOptions.OutWidth * magnifymap, bitmapOptions.OutHeight * magnifymap, false);
                }

                // Sizes come from the undecoded bounds, not from groundBitmap, so with magnify 2 a
                // 512x300 map gives 1024x600, the size the ground image is scaled to as well.
                var imgWidth = bitmapOptions.OutWidth * magnifymap;
                var imgHeight = bitmapOptions.OutHeight * magnifymap;
                var scaleFactor = (float)(cleaning.RobotScaleFactor());

                // Padding on each side is the image size times the robot scale factor. For
                // example, 1024x600 with factor 0.1 gives margins of 102 and 60 and a canvas of
                // 1228x720.
                int margin = (int)(imgWidth * scaleFactor);
                int margintop = (int)(imgHeight * scaleFactor);

                // ARGB8888 keeps transparency for the margins and markers, unlike the 1x1 RGB565
                // placeholder.
                finalbitmap = Bitmap.CreateBitmap(imgWidth + margin * 2, imgHeight + margintop * 2, Bitmap.Config.Argb8888);
                Canvas canvas = new Canvas(finalbitmap);

                canvas.DrawBitmap(groundBitmap, margin, margintop, new Paint());

                // The canvas paints in call order, so the zones lie over the ground image and the
                // markers lie over the zones.
                MapHelper.DrawZones(canvas, cleaning, imgWidth, margin, margintop);

                Bitmap robotBitmap;
                // The charger marker is drawn only when the robot is away from its start; at the
                // start, the robot-in-charger image stands for both.
                if (!cleaning.IsRobotAtStartPosition())
                {
                    Matrix chargerMatrix = new Matrix();
                    // Markers scale with the same factor as the margins times magnifymap, so they
                    // keep their size relative to the map.
                    chargerMatrix.PostScale((float)(cleaning.RobotScaleFactor()) * magnifymap, (float)(cleaning.RobotScaleFactor()) * magnifymap);
                    var chargerBitmap = Bitmap.CreateBitmap(chargerOrg, 0, 0,
                        chargerOrg.Width, chargerOrg.Height, chargerMatrix, true);

                    // Positions are fractions of the image size plus the margin, minus half the
                    // marker size. For example, X 0.5 on a 1024-wide map with margin 102 centers
                    // the marker at 614.
                    canvas.DrawBitmap(chargerBitmap, imgWidth * cleaning.ChargerPoseImageCoordinates.X + margin - chargerBitmap.Width / 2,
                        imgHeight * cleaning.ChargerPoseImageCoordinates.Y + margintop - chargerBitmap.Height / 2, new Paint());

                    // Recycled at once to free its pixel memory, since it is already painted onto
                    // the canvas.
                    chargerBitmap.Recycle();
                    chargerBitmap = null;
                }

                Matrix m = new Matrix();
                m.PostScale((float)(cleaning.RobotScaleFactor()) * magnifymap, (float)(cleaning.RobotScaleFactor()) * magnifymap);
                // With a user error set, the robot marker is scaled but not rotated.
                if (!cleaning.RobotUserError.HasValue)
                {
                    // Rotation comes after scaling; CreateBitmap with this matrix enlarges the
                    // result to hold the rotated image. The angle is Theta times the given factor
                    // plus 90 degrees.
                    m.PostRotate(90 + cleaning.RobotPoseImageCoordinates.Theta * 57.32484f);
                }

                if (cleaning.IsRobotAtStartPosition())
                {
                    robotBitmap = Bitmap.CreateBitmap(robotInCharger, 0, 0,
                        robotInCharger.Width, robotInCharger.Height, m, true);
                }
                else
                {
                    robotBitmap = Bitmap.CreateBitmap(robotInMap, 0, 0,
                        robotInMap.Width, robotInMap.Height, m, true);
                }

                // Centering uses the rotated bitmap's own size, which can be larger than the
                // unrotated image.
                canvas.DrawBitmap(robotBitmap, imgWidth * cleaning.RobotPoseImageCoordinates.X + margin - robotBitmap.Width / 2,
                     imgHeight * cleaning.RobotPoseImageCoordinates.Y + margintop - robotBitmap.Height / 2, new Paint());



                if (cleaning.RobotUserError.HasValue)
                {
                    // DrawSymbol receives robotBitmap, so the robot bitmap may only be recycled
                    // after this call.
                    MapHelper.DrawSymbol(cleaning, imgWidth, imgHeight, margin, margintop, canvas, robotBitmap, Resource.Drawable.RobotIssue);
                }
                // finalbitmap is not recycled because the ImageView keeps displaying it.
                imageMap.SetImageBitmap(finalbitmap);
                robotBitmap.Recycle();
                robotBitmap = null;
                groundBitmap.Recycle();
                groundBitmap = null;
            }
            catch (Exception ex)
            {
                if (SharedDataManager.Instance.Data.IsDeveloper)
                {
                    // The tag list labels the crash report with the method it came from.
                    PlatformSpecific.Instance.RayGunClientSendInBackground(ex, new System.Collections.Generic.List<string> { "MakeMap" });
                }
            }
        }

        /// <summary>
        /// Decides what imageMap shows from the cache state of the run's map image: a fading
        /// placeholder with a completion callback, the composed map, or a no-map picture.
        /// </summary>
        void ShowMap(View convertView, CleaningSession cleaning)
        {
            var imageMap = convertView.FindViewById<ImageView>(Resource.Id.imageMap);
            var imageRobot = convertView.FindViewById<ImageView>(Resource.Id.imageRobot);

            // A white background is set only when the Device string resource has this one value.
            if (String.Equals(_context.GetString(Resource.String.Device), "LANNEREL"))
            {
                imageMap.SetBackgroundResource(Resource.Drawable.whitebackground);
            }

            if (cleaning.MapImageUrl != null)
            {
                // The cache entry's State picks the branch; any state not listed leaves the view
                // as it is.
                var cimg = CleaningSessionsHandler.Instance.GetImage(cleaning);

                switch (cimg.State)
                {
                    case CachedImageStatus.fetching:
                        imageMap.SetImageResource(Resource.Drawable.maploading);
                        var anim = Android.Views.Animations.AnimationUtils.LoadAnimation(Application.Context, Resource.Animation.fade_in);
                        imageMap.StartAnimation(anim);
                        // The callback captures this row's ImageView; if the row is recycled
                        // for another run before the fetch finishes, the map is not drawn.
                        cimg.OnFetched(() =>
                        {
                            if ((convertView.Tag as ChildViewHolder)?.CleaningId != cleaning.Id) return;
                            imageMap.ClearAnimation();
                            MakeMap(cleaning, cimg.ImageMemStream.ToArray(), imageMap, imageRobot);
                        });
                        break;
                    case CachedImageStatus.fetched:
                        // The bytes are already cached, so the map is composed right away on this
                        // call.
                        MakeMap(cleaning, cimg.ImageMemStream.ToArray(), imageMap, imageRobot);
                        break;
                    case CachedImageStatus.failed:
                        {
                            // Stops any fade-in started while the image was still being fetched.
                            imageMap.ClearAnimation();
                            imageMap.SetImageResource(Resource.Drawable.nomap);
                            break;
                        }
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Binds one run to a child row. Each group built by HistoryActivity has a single child, so
        /// the run is chosen by group position.
        /// </summary>
        public override View GetChildView(int groupPosition, int childPosition, bool isLastChild,
            View convertView, ViewGroup parent)
        {
            ChildViewHolder viewHolder = null;
            var view = convertView;

            if (view != null)
            {
                viewHolder = view.Tag as ChildViewHolder;
            }

            // A null convertView or a Tag of another type leads to a fresh inflate; inflating with
            // a null parent means the root's layout parameters are not applied.
            if (viewHolder == null)
            {
                viewHolder = new ChildViewHolder();
                view = _context.LayoutInflater.Inflate(Resource.Layout.HistoryMapLayout, null);
                viewHolder.CleaningMessage = (TextView)view.FindViewById(Resource.Id.textmessageview3);
                viewHolder.CleaningTime = (TextView)view.FindViewById(Resource.Id.texttimeview);
                viewHolder.CleaningArea = (TextView)view.FindViewById(Resource.Id.textareaview);
                viewHolder.MapName = (TextView)view.FindViewById(Resource.Id.maplabelview);
                viewHolder.imageMap = (ImageView)view.FindViewById(Resource.Id.imageMap);
                view.Tag = viewHolder;
            }

            // Relies on the facade returning runs in the same order that the headers were built
            // from.
            var item = HistoryDetailFacade.GetCleaningForPeriod(_periodId)[groupPosition];

            viewHolder.CleaningMessage.Typeface = tf;
            viewHolder.CleaningMessage.Text = item.CleaningSession.LocalizedHeadlineText();
            viewHolder.CleaningTime.Typeface = tf;
            viewHolder.CleaningTime.Text = item.CleaningSession.LocalizedPromptCleaningDurationText();
            viewHolder.CleaningArea.Typeface = tf;
            viewHolder.CleaningArea.Text = item.LocalizedPromptAreaAndUnitText();
            viewHolder.MapName.Text = item.CleaningSession.PersistentMapName();
            // Set before ShowMap so that a pending fetch callback compares against the run now
            // bound to the row.
            viewHolder.CleaningId = item.CleaningSession.Id;

            if (item.CleaningSession.MapImageUrl != null)
            {
                ShowMap(view, item.CleaningSession);
            }

            return view;
        }

        public override int GetChildrenCount(int groupPosition)
        {
            // A header with no child list, such as a run without a session in HistoryActivity,
            // gets zero children.
            if (_listDataChild.ContainsKey(_listDataHeader[groupPosition]))   //Check if the Key in ListDataHeader is in the child collection
            {
                return _listDataChild[_listDataHeader[groupPosition]].Count;
            }
            else
            {
                return 0;
            }
        }

        public override Java.Lang.Object GetGroup(int groupPosition)
        {
            return _listDataHeader[groupPosition];
        }

        public override int GroupCount
        {
            get { return _listDataHeader.Count; }
        }

        public override long GetGroupId(int groupPosition)
        {
            // Group ids are positions, which matches HasStableIds returning false.
            return groupPosition;
        }

        /// <summary>
        /// Fills a header row and picks its indicator: no arrow for an empty group, an up arrow
        /// when expanded, a down arrow when collapsed.
        /// </summary>
        public override View GetGroupView(int groupPosition, bool isExpanded,
            View convertView, ViewGroup parent)
        {
            HeaderViewHolder viewHolder = null;

            string headerTitle = (string)GetGroup(groupPosition);
            var view = convertView;

            if (view != null)
            {
                viewHolder = view.Tag as HeaderViewHolder;
            }
            if (viewHolder == null)
            {
                viewHolder = new HeaderViewHolder();
                view = _context.LayoutInflater.Inflate(Resource.Layout.HistoryDateTimeLayout, null);


                viewHolder.ListHeader = (TextView)view.FindViewById(Resource.Id.datetimeview);
                viewHolder.ListHeaderRight = (TextView)view.FindViewById(Resource.Id.areaview3);
                viewHolder.indicator = view.FindViewById<ImageView>(Resource.Id.indicator);
                view.Tag = viewHolder;

            }

            viewHolder.ListHeader.Typeface = tf;
            viewHolder.ListHeaderRight.Typeface = tf;

            // A header of the form 'time|area unit|id' shows the time on the left and the area on
            // the right; the third part, the id, is never displayed.
            if (headerTitle.Split('|').Length > 1)
            {
                viewHolder.ListHeader.Text = headerTitle.Split('|')[0];
                viewHolder.ListHeaderRight.Text = headerTitle.Split('|')[1];
            }
            else
            {
                viewHolder.ListHeader.Text = headerTitle;
            }


            ImageView imgViewIndicator = (ImageView)view.FindViewById(Resource.Id.indicator);

            // Uses GetChildrenCount, so groups missing from the child dictionary show NoImage
            // instead of an arrow.
            if (this.GetChildrenCount(groupPosition) == 0)
            {
                viewHolder.indicator.SetImageResource(Resource.Drawable.NoImage);
            }
            else if (isExpanded)
            {
                viewHolder.indicator.SetImageResource(Resource.Drawable.by_arrow_up_w);
            }
            else
            {
                viewHolder.indicator.SetImageResource(Resource.Drawable.by_arrow_down_w);
            }

            return view;
        }

        public override bool HasStableIds
        {
            // Ids are positions, which are not stable when the data changes.
            get { return false; }
        }

        public override bool IsChildSelectable(int groupPosition, int childPosition)
        {
            return true;
        }
    }
}
