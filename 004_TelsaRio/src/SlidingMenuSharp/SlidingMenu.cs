using Android.Content;
using Android.Views;
using Android.Widget;

namespace SlidingMenuSharp
{
    /// <summary>
    /// Holds the content view above and the menu view behind it. The menu is shown when the
    /// content slides aside and hidden again when the content comes back.
    /// </summary>
    public class SlidingMenu : RelativeLayout
    {
        private View content;
        private View menu;

        public SlidingMenu(Context context) : base(context)
        {
        }

        public int ShadowWidthRes { get; set; }
        public int BehindOffsetRes { get; set; }
        public int ShadowDrawableRes { get; set; }
        public float FadeDegree { get; set; }
        public TouchMode TouchModeAbove { get; set; }
        public MenuMode Mode { get; set; }

        public View Content
        {
            get { return content; }
            set
            {
                if (content != null) RemoveView(content);
                content = value;
                AddView(content);
            }
        }

        /// <summary>
        /// The view behind the content; it starts hidden, with the content showing.
        /// </summary>
        public View Menu
        {
            get { return menu; }
            set
            {
                if (menu != null) RemoveView(menu);
                menu = value;
                menu.Visibility = ViewStates.Gone;
                AddView(menu);
            }
        }

        public bool IsMenuShowing => menu != null && menu.Visibility == ViewStates.Visible;

        public void ShowMenu()
        {
            if (menu != null) menu.Visibility = ViewStates.Visible;
        }

        public void ShowContent()
        {
            if (menu != null) menu.Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// Only the left menu exists here, so this shows it too.
        /// </summary>
        public void ShowSecondaryMenu()
        {
            ShowMenu();
        }

        public void Toggle()
        {
            if (IsMenuShowing) ShowContent();
            else ShowMenu();
        }
    }
}
