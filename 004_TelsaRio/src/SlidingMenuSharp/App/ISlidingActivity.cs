/*
 * Defines what an activity hosting a SlidingMenu offers: setting the view behind the content, and
 * showing, hiding or toggling the menus.
 */
using Android.Views;

namespace SlidingMenuSharp.App
{
    public interface ISlidingActivity
    {
        void SetBehindContentView(View view, ViewGroup.LayoutParams layoutParams);
        void SetBehindContentView(View view);
        void SetBehindContentView(int layoutResId);
        SlidingMenu SlidingMenu { get; }
        void Toggle();
        void ShowContent();
        void ShowMenu();
        void ShowSecondaryMenu();
        void SetSlidingActionBarEnabled(bool enabled);
    }
}
