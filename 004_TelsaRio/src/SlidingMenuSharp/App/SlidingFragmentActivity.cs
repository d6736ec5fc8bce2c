/*
 * Makes a SlidingMenu the activity's root view and routes the activity's views into it. The
 * overridden SetContentView puts the inflated layout into the menu's Content slot instead of
 * replacing the root. Every SetBehindContentView overload ends by setting SlidingMenu.Menu. Toggle
 * and the Show calls pass straight through to the SlidingMenu. OnCreate must run before any of
 * these calls, because SlidingMenu is null until then.
 */
using Android.OS;
using Android.Support.V4.App;
using Android.Views;

namespace SlidingMenuSharp.App
{
    /// <summary>
    /// A FragmentActivity whose content view sits above a SlidingMenu; the behind content view
    /// becomes the menu.
    /// </summary>
    public class SlidingFragmentActivity : FragmentActivity, ISlidingActivity
    {
        public SlidingMenu SlidingMenu { get; private set; }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SlidingMenu = new SlidingMenu(this);
            base.SetContentView(SlidingMenu);
        }

        public override void SetContentView(int layoutResID)
        {
            // The layout is inflated with no parent; the Content setter removes any earlier
            // content and adds this view as a child.
            SlidingMenu.Content = LayoutInflater.Inflate(layoutResID, null);
        }

        public void SetBehindContentView(View view, ViewGroup.LayoutParams layoutParams)
        {
            // The layout params are set before the view is handed to Menu, so they are in place
            // when the Menu setter adds the view.
            view.LayoutParameters = layoutParams;
            SetBehindContentView(view);
        }

        public void SetBehindContentView(View view)
        {
            SlidingMenu.Menu = view;
        }

        public void SetBehindContentView(int layoutResId)
        {
            SetBehindContentView(LayoutInflater.Inflate(layoutResId, null));
        }

        public void Toggle()
        {
            SlidingMenu.Toggle();
        }

        public void ShowContent()
        {
            SlidingMenu.ShowContent();
        }

        public void ShowMenu()
        {
            SlidingMenu.ShowMenu();
        }

        public void ShowSecondaryMenu()
        {
            SlidingMenu.ShowSecondaryMenu();
        }

        public void SetSlidingActionBarEnabled(bool enabled)
        {
        }
    }
}
