/*
 * Defines a callback asked to start dragging a given RecyclerView view holder.
 */
using Android.Support.V7.Widget;

namespace XamarinItemTouchHelper
{
    public interface IOnStartDragListener
    {
        void OnStartDrag(RecyclerView.ViewHolder viewHolder);
    }
}
