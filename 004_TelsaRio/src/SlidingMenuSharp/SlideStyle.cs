/*
 * Lists the two available slide styles: Window and Content.
 */
namespace SlidingMenuSharp
{
    public enum SlideStyle
    {
        Window,
        Content,
    }
}
