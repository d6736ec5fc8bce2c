/*
 * Defines view holder callbacks for when it is selected and cleared.
 */
namespace XamarinItemTouchHelper
{
    public interface IItemTouchHelperViewHolder
    {
        void OnItemSelected();
        void OnItemClear();
    }
}
