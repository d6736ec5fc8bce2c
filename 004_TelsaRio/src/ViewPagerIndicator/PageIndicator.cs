using System;
using Android.OS;
using Android.Runtime;
using V4V = Android.Support.V4.View;

namespace ViewPagerIndicator
{
    /// <summary>
    /// Preserve keeps every member from being removed by the linker. Implementers receive ViewPager
    /// page events as an IOnPageChangeListener and pass them on to the listener set through
    /// SetOnPageChangeListener. IJavaObject lets implementers be Java-bound views.
    /// </summary>
    [Android.Runtime.Preserve(AllMembers = true)]
    public interface PageIndicator : V4V.ViewPager.IOnPageChangeListener, IJavaObject, IDisposable
    {
        
        /**
         * Bind the indicator to a ViewPager.
         *
         * @param view
         */
        void SetViewPager(global::Android.Support.V4.View.ViewPager view);

        /**
         * Bind the indicator to a ViewPager.
         *
         * @param view
         * @param initialPosition
         */
        void SetViewPager(global::Android.Support.V4.View.ViewPager view, int initialPosition);

        /**
         * <p>Set the current page of both the ViewPager and indicator.</p>
         *
         * <p>This <strong>must</strong> be used if you need to set the page before
         * the views are drawn on screen (e.g., default start page).</p>
         *
         * @param item
         */
        void SetCurrentItem(int item);

        /**
         * Set a page change listener which will receive forwarded events.
         *
         * @param listener
         */
        void SetOnPageChangeListener(global::Android.Support.V4.View.ViewPager.IOnPageChangeListener listener);

        /**
         * Notify the indicator that the fragment list has changed.
         */
        void NotifyDataSetChanged();
        
    }
}
