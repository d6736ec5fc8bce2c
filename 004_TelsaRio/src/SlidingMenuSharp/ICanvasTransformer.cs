/*
 * Defines a transform applied to a canvas according to how far open something is.
 */
using Android.Graphics;

namespace SlidingMenuSharp
{
    public interface ICanvasTransformer
    {
        void TransformCanvas(Canvas canvas, float percentOpen);
    }
}
