/*
 * Delegate type for handlers of page scrolled events and their data.
 */
namespace SlidingMenuSharp
{
    public delegate void PageScrolledEventHandler(object sender, PageScrolledEventArgs e);
}
