/*
 * When attached to a row's drag handle, it asks the drag listener to start dragging that row as
 * soon as a finger goes down on the handle.
 */
using Android.Support.V7.Widget;
using Android.Views;

namespace XamarinItemTouchHelper
{
    /// <summary>
    /// Starts a drag of the row as soon as its handle is touched.
    /// </summary>
    public class TouchListenerHelper : Java.Lang.Object, View.IOnTouchListener
    {
        private readonly RecyclerView.ViewHolder viewHolder;
        private readonly IOnStartDragListener dragStartListener;

        public TouchListenerHelper(RecyclerView.ViewHolder viewHolder, IOnStartDragListener dragStartListener)
        {
            this.viewHolder = viewHolder;
            this.dragStartListener = dragStartListener;
        }

        public bool OnTouch(View v, MotionEvent e)
        {
            // Masking removes the pointer-index bits, so only the action code is compared; move
            // and up events are ignored.
            if ((e.Action & MotionEventActions.Mask) == MotionEventActions.Down)
            {
                dragStartListener.OnStartDrag(viewHolder);
            }
            // Returning false leaves the touch unconsumed, so the view's other handlers still
            // receive it.
            return false;
        }
    }
}
