/*
 * Delegate type for handlers of page selected events and their data.
 */
namespace SlidingMenuSharp
{
    public delegate void PageSelectedEventHandler(object sender, PageSelectedEventArgs e);
}
