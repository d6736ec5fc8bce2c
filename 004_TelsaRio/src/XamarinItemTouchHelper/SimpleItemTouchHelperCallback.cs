/*
 * Connects ItemTouchHelper to an IItemTouchHelperAdapter. Every row may be dragged up or down and
 * swiped toward either side. Each drag step reports the from and to adapter positions to
 * OnItemMove. A finished swipe reports the row's adapter position to OnItemDismiss.
 */
using Android.Support.V7.Widget;
using Android.Support.V7.Widget.Helper;

namespace XamarinItemTouchHelper
{
    /// <summary>
    /// Lets rows be dragged up and down and swiped sideways, and hands each move or swipe to the
    /// adapter.
    /// </summary>
    public class SimpleItemTouchHelperCallback : ItemTouchHelper.Callback
    {
        private readonly IItemTouchHelperAdapter adapter;

        public SimpleItemTouchHelperCallback(IItemTouchHelperAdapter adapter)
        {
            this.adapter = adapter;
        }

        public override int GetMovementFlags(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder)
        {
            return MakeMovementFlags(ItemTouchHelper.Up | ItemTouchHelper.Down, ItemTouchHelper.Start | ItemTouchHelper.End);
        }

        public override bool OnMove(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder, RecyclerView.ViewHolder target)
        {
            // The adapter's answer is passed back; false tells ItemTouchHelper that the rows did
            // not swap.
            return adapter.OnItemMove(viewHolder.AdapterPosition, target.AdapterPosition);
        }

        public override void OnSwiped(RecyclerView.ViewHolder viewHolder, int direction)
        {
            adapter.OnItemDismiss(viewHolder.AdapterPosition);
        }
    }
}
