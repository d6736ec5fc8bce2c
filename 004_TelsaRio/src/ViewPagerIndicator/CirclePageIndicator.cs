/*
 * Draws one dot per page of a bound ViewPager and fills the dot of the current page. SetViewPager
 * registers the indicator as the pager's page-change listener and copies the pager's current item.
 * From then on, OnPageSelected keeps CurrentPage in step, and every page event is forwarded to the
 * listener set through SetOnPageChangeListener. The setters for radius, colours and stroke width
 * change a field or Paint and ask for a redraw.
 */
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using V4V = Android.Support.V4.View;

namespace ViewPagerIndicator
{
    /// <summary>
    /// Draws one circle per page of the bound ViewPager and fills the circle of the current page.
    /// Page events from the pager are passed on to the listener set through
    /// SetOnPageChangeListener.
    /// </summary>
    public class CirclePageIndicator : View, PageIndicator
    {
        /// <summary>
        /// Every dot is drawn twice with the same geometry: pagePaint fills it and strokePaint
        /// outlines it. fillPaint is used only for the current page.
        /// </summary>
        private readonly Paint pagePaint = new Paint { AntiAlias = true };
        private readonly Paint strokePaint = new Paint { AntiAlias = true };
        private readonly Paint fillPaint = new Paint { AntiAlias = true };
        private V4V.ViewPager viewPager;
        private V4V.ViewPager.IOnPageChangeListener listener;
        /// <summary>
        /// Radius in pixels. It also sets the spacing, since dot centres are three radii apart.
        /// </summary>
        private float radius;

        public CirclePageIndicator(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            pagePaint.SetStyle(Paint.Style.Fill);
            strokePaint.SetStyle(Paint.Style.Stroke);
            fillPaint.SetStyle(Paint.Style.Fill);
        }

        public int CurrentPage { get; private set; }

        public void SetRadius(float radius) { this.radius = radius; Invalidate(); }
        public void SetPageColor(Color color) { pagePaint.Color = color; Invalidate(); }
        public void SetFillColor(Color color) { fillPaint.Color = color; Invalidate(); }
        public void SetStrokeColor(Color color) { strokePaint.Color = color; Invalidate(); }
        public void SetStrokeWidth(float width) { strokePaint.StrokeWidth = width; Invalidate(); }

        public void SetViewPager(V4V.ViewPager view)
        {
            viewPager = view;
            viewPager.AddOnPageChangeListener(this);
            // Copies the pager's position so the right dot is filled before any page event
            // arrives.
            CurrentPage = viewPager.CurrentItem;
            Invalidate();
        }

        public void SetViewPager(V4V.ViewPager view, int initialPosition)
        {
            SetViewPager(view);
            SetCurrentItem(initialPosition);
        }

        /// <summary>
        /// Needs SetViewPager first, because viewPager is null until then.
        /// </summary>
        public void SetCurrentItem(int item)
        {
            viewPager.CurrentItem = item;
            CurrentPage = item;
            Invalidate();
        }

        public void SetOnPageChangeListener(V4V.ViewPager.IOnPageChangeListener listener)
        {
            this.listener = listener;
        }

        public void NotifyDataSetChanged()
        {
            Invalidate();
        }

        public void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels)
        {
            // Scroll offsets are forwarded but never drawn; the filled dot moves only when a page
            // is selected.
            listener?.OnPageScrolled(position, positionOffset, positionOffsetPixels);
        }

        public void OnPageScrollStateChanged(int state)
        {
            listener?.OnPageScrollStateChanged(state);
        }

        public void OnPageSelected(int position)
        {
            CurrentPage = position;
            Invalidate();
            listener?.OnPageSelected(position);
        }

        protected override void OnDraw(Canvas canvas)
        {
            base.OnDraw(canvas);
            // With no pager or no adapter, the count is 0 and no dots are drawn.
            var count = viewPager?.Adapter?.Count ?? 0;
            for (int i = 0; i < count; i++)
            {
                // Centres lie at 1, 4, 7… radii. With radius 10 the dots sit at x 10, 40 and 70,
                // leaving a gap of one radius between neighbouring dots.
                var x = radius * (3 * i + 1);
                canvas.DrawCircle(x, radius, radius, pagePaint);
                canvas.DrawCircle(x, radius, radius, strokePaint);
            }
            // The current page's fill is drawn after all the dots, so it lies on top of that dot's
            // outline.
            if (count > 0)
            {
                canvas.DrawCircle(radius * (3 * CurrentPage + 1), radius, radius, fillPaint);
            }
        }
    }
}
