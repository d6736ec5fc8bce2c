/*
 * Lists the three touch modes: Margin, Fullscreen and None.
 */
namespace SlidingMenuSharp
{
    public enum TouchMode
    {
        Margin,
        Fullscreen,
        None,
    }
}
