/*
 * Delegate type for handlers of page scroll state change events.
 */
namespace SlidingMenuSharp
{
    public delegate void PageScrollStateChangedEventHandler(object sender, PageScrollStateChangedEventArgs e);
}
