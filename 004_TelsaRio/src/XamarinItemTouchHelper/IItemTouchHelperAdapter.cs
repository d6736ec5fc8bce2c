/*
 * Defines adapter callbacks for moving an item or dismissing one.
 */
namespace XamarinItemTouchHelper
{
    public interface IItemTouchHelperAdapter
    {
        bool OnItemMove(int fromPosition, int toPosition);
        void OnItemDismiss(int position);

    }
}
