using System;

namespace SlidingMenuSharp
{
    /// <summary>
    /// Position of the page being scrolled and how far it has moved.
    /// </summary>
    public class PageScrolledEventArgs : EventArgs
    {
        public int Position { get; set; }
        public float PositionOffset { get; set; }
        public int PositionOffsetPixels { get; set; }
    }

    /// <summary>
    /// Position of the page that became selected.
    /// </summary>
    public class PageSelectedEventArgs : EventArgs
    {
        public int Position { get; set; }
    }

    /// <summary>
    /// The new scroll state: idle, dragging or settling.
    /// </summary>
    public class PageScrollStateChangedEventArgs : EventArgs
    {
        public int State { get; set; }
    }
}
