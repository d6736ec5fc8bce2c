/*
 * Gives derived activities an action bar with an up arrow on a blue background, and finishes the
 * activity when that arrow is tapped while passing other menu items to the base handler.
 */
namespace TelsaRio.Droid
{    
    using Android.App;
    using Android.Content.Res;
    using Android.Graphics.Drawables;
    using Android.OS;
    using Android.Views;

    /// <summary>
    /// Base activity providing and enabling a back button to the activity.
    /// </summary>
    public class ActivityWithBackbutton : Activity
    {
        /// <inheritdoc/>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            this.RequestWindowFeature(WindowFeatures.ActionBar);
            ActionBar.SetDisplayHomeAsUpEnabled(true);
            ActionBar.SetBackgroundDrawable(new ColorDrawable(this.Resources.GetColor(Resource.Color.blue_color)));
        }

        /// <inheritdoc/>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // The up arrow reports the Home id; returning true marks the tap as handled.
            if (item.ItemId == Android.Resource.Id.Home)
            {
                Finish();
                return true;
            }

            return base.OnOptionsItemSelected(item);
        }
    }
}
