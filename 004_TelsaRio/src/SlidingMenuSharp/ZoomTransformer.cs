using Android.Graphics;

namespace SlidingMenuSharp {
    /**
     * Canvas transformer that scales a view between a centered thumbnail
     * and full size.
     */
    public class ZoomTransformer : ICanvasTransformer {
        public void TransformCanvas(Canvas canvas, float percentOpen)
        {
            // Maps 0..1 onto 0.75..1, so a closed menu shows a 75% view scaled about the centre.
            float f = (float)(percentOpen * 0.25 + 0.75);
            canvas.Scale(f, f, canvas.Width / 2f, canvas.Height / 2f);
        }
    }
}
