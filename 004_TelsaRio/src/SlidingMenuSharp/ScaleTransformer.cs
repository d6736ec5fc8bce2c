using Android.Graphics;
using Android.Views.Animations;

namespace SlidingMenuSharp {
    /**
     * Canvas transformer that scales a view in size and pulls it into view
     * from behind the menu.
     */
    public class ScaleTransformer : ICanvasTransformer {

        public void TransformCanvas(Canvas canvas, float percentOpen)
        {
            // Scales only horizontally from the left edge, so the view widens from zero to full as
            // the menu opens.
            canvas.Scale(percentOpen, 1, 0, 0);
        }
    }
}
