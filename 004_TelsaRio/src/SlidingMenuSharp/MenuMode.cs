/*
 * Lists the sides a sliding menu can occupy: left, right or both.
 */
namespace SlidingMenuSharp
{
    public enum MenuMode
    {
        Left,
        Right,
        LeftRight,
    };
}
