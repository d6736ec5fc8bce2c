/*
 * Draws one interactive-map zone onto an Android canvas as a filled, outlined polygon. The zone's
 * ImageVertices form an even-odd path, filled green or red at low opacity and then stroked in
 * black. When a MapZoneEditView is given and its markedZoneId matches the zone, the fill is
 * stronger and the outline thicker, and a rectangle zone also gets two black handle circles. A
 * single Paint is reused for every step, so each color change must come before the alpha it needs.
 */
using Android.App;
using Android.Graphics;
using TelsaRio.Common.Common;
using TelsaRio.Common.Functionallity;
using TelsaRio.Common.InteractiveMaps;

namespace TelsaRio.Droid.Controllers.InteractiveMaps
{
    public static class InteractiveMapsDroidExtensions
    {
        /// <summary>
        /// Decoded once, from the application context's resources, when the class is first used.
        /// </summary>
        private static Bitmap resize_land = BitmapFactory.DecodeResource(Application.Context.Resources, Resource.Drawable.interactivemaps_resize_fixed);
        private static Bitmap resize_port = BitmapFactory.DecodeResource(Application.Context.Resources, Resource.Drawable.interactivemaps_resize_fixed);
        private static Bitmap rotatetool = BitmapFactory.DecodeResource(Application.Context.Resources, Resource.Drawable.interactivemaps_resize_fixed);

        /// <summary>
        /// Alpha uses Android's 0–255 scale, so 80 is about 31% opacity and 15 is about 6%.
        /// </summary>
        public const int MARKED_ZONES_ALPHA = 80;
        public const int UNMARKED_ZONES_ALPHA = 15;

        public static void Draw(this GuiZone gzone, Canvas canvas, MapZoneEditView mapZoneEditView)
        {
            Paint p = new Paint();

            // The match is against the edit view's markedZoneId, so with no edit view (null) no
            // zone ever counts as marked.
            if (mapZoneEditView != null && mapZoneEditView.markedZoneId == gzone.zoneRef.Id)
            {
                p.Alpha = 100;
                p.SetStyle(Paint.Style.FillAndStroke);

                // The handles sit on vertices 0 and 2, read as the top-left and bottom-right
                // corners.
                if (gzone.guiType == GuiType.Rect)
                {
                    var tlx = gzone.ImageVertices[0].X;
                    var tly = gzone.ImageVertices[0].Y;
                    var brx = gzone.ImageVertices[2].X;
                    var bry = gzone.ImageVertices[2].Y;

                    var toolwidth = 10;
                    
                    p.Color = Android.Graphics.Color.Black;
                    canvas.DrawCircle(tlx, tly, toolwidth, p); // Resize Circle
                    canvas.DrawCircle(brx, bry, toolwidth, p); // Resize Circle
                }

            }

            // Setting Color also resets the alpha to the color's own (opaque), which is why Alpha
            // is assigned again after the color.
            if (gzone.zoneRef.ZoneType == Bratazo.Common.InteractiveMaps.ZoneType.Avoid)
                p.Color = Android.Graphics.Color.Red;
            else
                p.Color = Android.Graphics.Color.Green;

            p.Alpha = UNMARKED_ZONES_ALPHA;
            
            var path = new Android.Graphics.Path();

            // With EvenOdd, areas where the outline crosses itself are left unfilled.
            path.SetFillType(Android.Graphics.Path.FillType.EvenOdd);
            
            if (gzone.ImageVertices.Count > 0)
            {
                path.MoveTo(gzone.ImageVertices[0].X, gzone.ImageVertices[0].Y);
            }

            // Starting at 1 follows the MoveTo to vertex 0; an empty vertex list leaves an empty
            // path and draws nothing.
            for (int i = 1; i < gzone.ImageVertices.Count; i++)
            {
                path.LineTo(gzone.ImageVertices[i].X, gzone.ImageVertices[i].Y);
            }

            path.Close();

            if (mapZoneEditView != null && mapZoneEditView.markedZoneId == gzone.zoneRef.Id)
            {
                p.Alpha = MARKED_ZONES_ALPHA;
            }
            else
            {
                p.Alpha = UNMARKED_ZONES_ALPHA;
            }

            p.SetStyle(Paint.Style.Fill);
            canvas.DrawPath(path, p);

            if (mapZoneEditView != null && mapZoneEditView.markedZoneId == gzone.zoneRef.Id)
            {
                p.StrokeWidth = 5;
            }
            else
            {
                p.StrokeWidth = 2;
            }

            // Black is opaque, so the outline drawn after this is fully opaque whatever the fill's
            // alpha was.
            p.Color = Android.Graphics.Color.Black;
            p.SetStyle(Paint.Style.Stroke);
            canvas.DrawPath(path, p);
        }

    }
}
