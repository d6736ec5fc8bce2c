/*
 * Turns pinch gestures into a zoom factor. Touches reach the ScaleGestureDetector only while zoom
 * is enabled. Each scale step multiplies Scale and asks for a redraw, and turning zoom off puts
 * Scale back to 1.
 */
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace SampleScaleImage
{
    /// <summary>
    /// An ImageView that the user can pinch to zoom while zoom is enabled.
    /// </summary>
    public class ScaleImageView : ImageView, ScaleGestureDetector.IOnScaleGestureListener
    {
        private readonly ScaleGestureDetector detector;
        private bool enableZoom = true;

        public ScaleImageView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            detector = new ScaleGestureDetector(context, this);
        }

        public float Scale { get; private set; } = 1f;

        public void SetEnableZoom(bool enable)
        {
            enableZoom = enable;
            if (!enable)
            {
                Scale = 1f;
            }
        }

        public override bool OnTouchEvent(MotionEvent e)
        {
            // When zoom is off, this returns false without consulting the detector, so the touch
            // is not consumed.
            return enableZoom && detector.OnTouchEvent(e);
        }

        public bool OnScale(ScaleGestureDetector scaleDetector)
        {
            // Factors compound across steps: two steps of 1.1 and then 1.2 give a Scale of 1.32.
            Scale *= scaleDetector.ScaleFactor;
            Invalidate();
            return true;
        }
    }
}
