/*
 * Draws cleaning-session overlays for the map and loads map images at reduced size. Loading takes
 * two steps: GetBitmapOptionsOfImageAsync reads only the dimensions of the encoded bytes, then
 * LoadScaledDownBitmapForDisplayAsync uses those same options and CalculateInSampleSize to decode
 * a power-of-two subsampled bitmap. DrawZones and DrawSymbol paint onto a canvas the caller
 * supplies, while DrawAnimCircle builds its own overlay and pulses the given ImageView. Every
 * drawing position adds the margWidth/margHeight offsets to image coordinates, and the static
 * magnifymap and robotInMap fields, which callers set, scale the robot marks.
 */
using System;
using Android.Animation;
using Android.App;
using Android.Graphics;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using Bratazo.Common.CleaningSessions;
using Bratazo.Common.InteractiveMaps;
using TelsaRio.Common.CleaningSessions;
using TelsaRio.Common.InteractiveMaps;
using Exception = System.Exception;
using Object = Java.Lang.Object;


namespace TelsaRio.Droid
{
    internal static class MapHelper
    {
        /// <summary>
        /// Multiplier applied on top of RobotScaleFactor to the robot mark sizes in DrawAnimCircle
        /// and DrawSymbol.
        /// </summary>
        public static int magnifymap;
        public static Bitmap chargerOrg;
        public static Bitmap robotInCharger;
        /// <summary>
        /// Its width is the base for the circle radii in DrawAnimCircle, so it must be assigned
        /// before that method runs.
        /// </summary>
        public static Bitmap robotInMap;
        /// <summary>
        /// The pulse animator started by the latest DrawAnimCircle call, kept so the next call can
        /// cancel it.
        /// </summary>
        static ObjectAnimator circleAnimator;

        /// <summary>
        /// With InJustDecodeBounds set, the decode fills only OutWidth and OutHeight and allocates
        /// no pixels; the returned options are meant for LoadScaledDownBitmapForDisplayAsync with
        /// the same bytes.
        /// </summary>
        public static BitmapFactory.Options GetBitmapOptionsOfImageAsync(byte[] arr)
        {
            var options = new BitmapFactory.Options { InJustDecodeBounds = true };
            BitmapFactory.DecodeByteArray(arr, 0, arr.Length, options);
            return options;
        }

        /// <summary>
        /// Doubles the sample size while half of each dimension, divided by it, stays above the
        /// request. Example: 4000x3000 with a request of 500x500 gives halves 2000 and 1500; 1 and
        /// 2 pass, at 4 the height gives 375, which is not above 500, so the result is 4 and the
        /// decode is 1000x750.
        /// </summary>
        public static int CalculateInSampleSize(BitmapFactory.Options options, int reqWidth, int reqHeight)
        {
            // Raw height and width of image
            float height = options.OutHeight;
            float width = options.OutWidth;
            double inSampleSize = 1D;

            // An image no larger than requested in either dimension keeps 1, meaning full
            // resolution.
            if (height > reqHeight || width > reqWidth)
            {
                int halfHeight = (int)(height / 2);
                int halfWidth = (int)(width / 2);

                // Calculate the largest inSampleSize value that is a power of 2 and keeps both
                // height and width larger than the requested height and width.
                while ((halfHeight / inSampleSize) > reqHeight
                       && (halfWidth / inSampleSize) > reqWidth)
                {
                    inSampleSize *= 2;
                }
            }
            return (int)inSampleSize;
        }

        /// <summary>
        /// Draws each zone as a closed polygon, first filled and then outlined. The fill color
        /// comes from the zone type, and the opacity and outline width come from the status.
        /// Vertices pass through ToPngCoordinates and are shifted by the margins so they line up
        /// with an image drawn at that offset.
        /// </summary>
        public static void DrawZones(Canvas canvas, CleaningSession cleaning, int sourceWidth,int margWidth, int margHeight)
        {
            if (cleaning.ZoneCleanings() != null)
            {
                foreach (var zone in cleaning.ZoneCleanings())
                {

                    // A fresh Paint for each zone keeps the style, width and color of one zone
                    // from carrying into the next.
                    var paint = new Paint();

                    if (zone.ZoneType == ZoneType.Avoid)
                    {
                        paint.Color = Color.Green;
                        System.Console.WriteLine("Green Zone");
                    }
                    else
                    {
                        paint.Color = Color.Red;
                        System.Console.WriteLine("Red Zone");
                    }

                    var path = new Path();
                    var pngCoordintaes = zone.Vertices.ToPngCoordinates(cleaning, sourceWidth);

                    // A zone with no vertices leaves the path empty, so nothing visible is drawn
                    // for it.
                    if (pngCoordintaes.Count > 0)
                    {
                        path.MoveTo(margWidth + pngCoordintaes[0].X, margHeight + pngCoordintaes[0].Y);
                    }
                    for (var i = 1; i < pngCoordintaes.Count; i++)
                    {
                        path.LineTo(margWidth + pngCoordintaes[i].X, margHeight + pngCoordintaes[i].Y);
                    }
                    path.Close();

                    switch (zone.Status)
                    {
                        case CleaningSessionsHandler.ZoneCleaningStatus.Idle:
                        case CleaningSessionsHandler.ZoneCleaningStatus.Approaching:
                            // Alpha is set after the color because assigning Color replaces the
                            // alpha too; for the same reason the black outline below is opaque. 50
                            // of 255 is about 20% opacity.
                            paint.Alpha = 50;

                            paint.SetStyle(Paint.Style.Fill);
                            canvas.DrawPath(path, paint);

                            paint.StrokeWidth = 5F;
                            paint.Color = Color.Black;
                            paint.SetStyle(Paint.Style.Stroke);
                            canvas.DrawPath(path, paint);
                            break;

                        case CleaningSessionsHandler.ZoneCleaningStatus.Started:
                            paint.Alpha = 30;

                            paint.SetStyle(Paint.Style.Fill);
                            canvas.DrawPath(path, paint);

                            paint.StrokeWidth = 2F;
                            paint.Color = Color.Black;
                            paint.SetStyle(Paint.Style.Stroke);
                            canvas.DrawPath(path, paint);
                            break;

                        case CleaningSessionsHandler.ZoneCleaningStatus.Abandoned:
                            // No style is set on this paint, so the fill uses the Paint default,
                            // Fill.
                            paint.Color = Color.Gray;
                            paint.Alpha = 40;
                            canvas.DrawPath(path, paint);

                            paint.StrokeWidth = 2F;
                            paint.Color = Color.Black;
                            paint.SetStyle(Paint.Style.Stroke);
                            canvas.DrawPath(path, paint);
                            break;

                        case CleaningSessionsHandler.ZoneCleaningStatus.Terminated:
                            paint.Color = Color.Gray;
                            paint.Alpha = 40;
                            canvas.DrawPath(path, paint);

                            paint.StrokeWidth = 2F;
                            paint.Color = Color.Black;
                            paint.SetStyle(Paint.Style.Stroke);
                            canvas.DrawPath(path, paint);
                            break;
                        default:
                            paint.Alpha = 20;
                            canvas.DrawPath(path, paint);

                            paint.StrokeWidth = 2F;
                            paint.Color = Color.Black;
                            paint.SetStyle(Paint.Style.Stroke);
                            canvas.DrawPath(path, paint);
                            break;
                    }


                }
            }
        }

        /// <summary>
        /// Mutates the options it receives: OutWidth/OutHeight from GetBitmapOptionsOfImageAsync on
        /// the same bytes set the sample size, then the decode runs again with pixels.
        /// </summary>
        public static Bitmap LoadScaledDownBitmapForDisplayAsync(BitmapFactory.Options options, int reqWidth, int reqHeight,byte[] arr)
        {
            // Calculate inSampleSize
            options.InSampleSize = CalculateInSampleSize(options, reqWidth, reqHeight);
            // Decode bitmap with inSampleSize set
            options.InJustDecodeBounds = false;
           return BitmapFactory.DecodeByteArray(arr, 0, arr.Length, options);
        }


        public static void DrawAnimCircle(CleaningSession cleaning, ImageView imageRobot,Bitmap source, int sourceWidth, int sourceHeight, int margWidth, int margHeight)
        {
            // The transparent overlay is the image size plus a margin on each side, matching the
            // offsets added to every position.
            var bmOverlay = Bitmap.CreateBitmap(sourceWidth + margWidth*2, sourceHeight + margHeight*2, Bitmap.Config.Argb8888);
            var canvas = new Canvas(bmOverlay);

            // Pose coordinates are multiplied by the image size, so they act as fractions of its
            // width and height.
            float x = source.Width * cleaning.RobotPoseImageCoordinates.X + margWidth;
            float y = source.Height * cleaning.RobotPoseImageCoordinates.Y + margHeight;

            Paint paint = new Paint();
            paint.SetStyle(Paint.Style.Stroke);
            paint.AntiAlias = true;
            paint.StrokeWidth = 3F;
            paint.Color = Color.Green;
     
            // Two rings at 0.6 and 0.7 of the scaled robot width. Example: width 40, scale factor
            // 0.5 and magnifymap 2 give a base of 40, so the radii are 24 and 28.
            canvas.DrawCircle(x, y, robotInMap.Width * (float)cleaning.RobotScaleFactor() * (magnifymap) * (6F / 10F), paint);
            canvas.DrawCircle(x, y, robotInMap.Width * (float)cleaning.RobotScaleFactor() * (magnifymap) * (7F / 10F), paint);
            
            imageRobot.SetImageBitmap(bmOverlay);
            imageRobot.BringToFront();

            // Each direction takes 1400 ms and Reverse plays it back, so one full pulse takes 2800
            // ms. Each call cancels the animator of the call before and starts another.
            circleAnimator?.Cancel();
            ObjectAnimator animator = ObjectAnimator.OfFloat(imageRobot, "alpha", 0f, 1f);
            animator.RepeatCount = ValueAnimator.Infinite;
            animator.SetDuration(1400);
            animator.RepeatMode = ValueAnimatorRepeatMode.Reverse;
            animator.Start();
            circleAnimator = animator;
        }

        /// <summary>
        /// Decodes the symbol resource, scales it with the robot, and draws it onto the canvas near
        /// the robot pose.
        /// </summary>
        public static void DrawSymbol(CleaningSession cleaning,  int sourceWidth, int sourceHeight, int margWidth, int margHeight, Canvas canvas, Bitmap robot, int symbolid)
        {
            Bitmap scaleddown;
            Matrix scaleImage = new Matrix();
            // Example: scale factor 0.5 and magnifymap 2 give 0.5 × 0.75 × 2 = 0.75 on both axes.
            scaleImage.PostScale((float)cleaning.RobotScaleFactor() * 0.75F * magnifymap, (float)cleaning.RobotScaleFactor() * 0.75F * magnifymap);
            scaleddown = BitmapFactory.DecodeResource(Application.Context.Resources, symbolid);
            scaleddown = Bitmap.CreateBitmap(scaleddown, 0, 0, scaleddown.Width, scaleddown.Height, scaleImage, true);
            // Shifted up and left by 0.7 of the robot bitmap size. Example: sourceWidth 1000, pose
            // X 0.3, margin 50 and robot width 40 give 300 + 50 − 28 = 322.
            canvas.DrawBitmap(scaleddown, sourceWidth * cleaning.RobotPoseImageCoordinates.X + margWidth - robot.Width*0.7F, sourceHeight*cleaning.RobotPoseImageCoordinates.Y + margHeight - robot.Height*0.7F, new Paint());
        }
    }
}
