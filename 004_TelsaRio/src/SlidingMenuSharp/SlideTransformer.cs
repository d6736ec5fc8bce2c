/*
 * Pulls the view up from below as the menu opens: it shifts the canvas down by a fraction of its
 * height that shrinks along an ease-out cubic curve and reaches zero when fully open.
 */
using System;
using Android.Graphics;
using Android.Views.Animations;

namespace SlidingMenuSharp {
    /**
     * Canvas transformer that slides a view vertically as the menu opens.
     */
    public class SlideTransformer : ICanvasTransformer {
        static readonly SlideInterpolator Interpolator = new SlideInterpolator ();

        public class SlideInterpolator : Java.Lang.Object, IInterpolator {
            public float GetInterpolation (float t)
            {
                // Maps 0 to 0 and 1 to 1, and 0.5 gives 0.875, so at half open only an eighth of
                // the height is left to travel.
                t -= 1;
                return t * t * t + 1;
            }
        }

        public void TransformCanvas (Canvas canvas, float percentOpen) {
            canvas.Translate (0, canvas.Height * (1 - Interpolator.GetInterpolation (percentOpen)));
        }
    }
}
