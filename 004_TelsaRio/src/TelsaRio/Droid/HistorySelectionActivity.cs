/*
 * Lists the cleaning periods from HistoryPeriodFacade under the total area and time. Each period
 * row is inflated from a layout, labelled with its name and area, and opens HistoryActivity with
 * the period's Id as the periodId extra when tapped.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using TelsaRio.Common;
using TelsaRio.Common.Common;

namespace TelsaRio.Droid
{
    [Activity(Label = "@string/Activity_Title",
        Theme = "@style/BratazoUtilityTheme",
        ScreenOrientation = ScreenOrientation.Portrait)]
    public class HistorySelectionActivity : ActivityWithBackbutton
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.HistorySelectionActivityLayout);

            UiHelper.ConfigureGUI(this, FindViewById<ViewGroup>(Resource.Id.utilitysContainer));

            var textView = FindViewById<TextView>(Resource.Id.smalltext);
            textView.Text = TelsaRio.Common.Common.Language.Get("History_Text");

            var areaView = FindViewById<TextView>(Resource.Id.textareaview);
            areaView.Text = HistoryPeriodFacade.GetTotalCleaningArea;

            var timeView = FindViewById<TextView>(Resource.Id.texttimeview);
            timeView.Text = HistoryPeriodFacade.GetTotalCleaningTime;

            try
            {
                // Any exception while building rows shows an error dialog; rows added before the
                // failure stay on screen.
                LinearLayout mainLayout = FindViewById<LinearLayout>(Resource.Id.selection_main);

                foreach (var period in HistoryPeriodFacade.Periods)
                {
                    var subLayout = Android.Views.View.Inflate(this, Resource.Layout.HistorySelectionChildLayout, null);
                    subLayout.FindViewById<LinearLayout>(Resource.Id.linearlayout).Click += delegate
                    {
                        // The foreach variable is new on each pass, so each row's handler opens
                        // its own period.
                        var intent = new Intent(this, typeof(HistoryActivity));
                        intent.PutExtra("periodId", period.Id);
                        StartActivity(intent);
                    };

                    subLayout.FindViewById<TextView>(Resource.Id.DatelabelHeaderView).Text = period.NameAndYear;

                    subLayout.FindViewById<TextView>(Resource.Id.textSubHeader).Text = period.LocalizedAreaAndUnitText();

                    mainLayout.AddView(subLayout);
                }
            }
            catch (Exception ex)
            {
                AlertMessage.ShowError(this, ex, null);
            }

        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // The action bar's Home button closes this screen and returns to the previous one.
            if(item.ItemId == Android.Resource.Id.Home)
            {
                this.Finish();
                return true;
            }
            return base.OnOptionsItemSelected(item);
        }

    }
}
