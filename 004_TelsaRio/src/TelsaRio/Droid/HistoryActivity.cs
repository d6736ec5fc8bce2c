/*
 * Shows one cleaning period, chosen by the periodId extra: summary texts at the top and an
 * expandable list below. The list has one group per cleaning run, and runs with a session get one
 * child holding the run's map. GetListData builds the header strings and child lists that
 * ExpandableListAdapter binds. The handlers keep at most one group open and reset the list's
 * height after every expand or collapse to the summed height of its visible rows.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using TelsaRio.Common;
using System.Collections.Generic;
using TelsaRio.Common.Common;
using Bratazo.Common.Api.CleanedArea;
using TelsaRio.Common.CleanedAreas;
using TelsaRio.Common.CleaningSessions;

namespace TelsaRio.Droid
{
    [Activity(Label = "HistoryActivity",
        Theme = "@style/BratazoUtilityTheme",
        ScreenOrientation = ScreenOrientation.Portrait)]
    public class HistoryActivity : ActivityWithBackbutton
    {
        ExpandableListAdapter listAdapter;
        Android.Widget.ExpandableListView expListView;
        List<string> listDataHeader;
        Dictionary<string, List<string>> listDataChild;
        /// <summary>
        /// Position of the group opened last; -1 before any group has been opened.
        /// </summary>
        int previousGroup = -1;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.HistoryActivityLayout);

            UiHelper.ConfigureGUI(this, FindViewById<ViewGroup>(Resource.Id.utilitysContainer));
            FindViewById<ScrollView>(Resource.Id.utilitysContainer).SmoothScrollTo(0, 0);

            // The extra is required; it is set by HistorySelectionActivity when a period row is
            // tapped.
            var periodId = Intent.Extras.GetString("periodId");

            ActionBar.Title = HistoryDetailFacade.GetTitel(periodId);
            var topTextView = FindViewById<TextView>(Resource.Id.smalltext);
            topTextView.Text = HistoryDetailFacade.GetHeadlineText(periodId);

            var textView = FindViewById<TextView>(Resource.Id.textareaview);
            textView.Text = HistoryDetailFacade.GetAreaTextForPeriod(periodId);

            var timeView = FindViewById<TextView>(Resource.Id.texttimeview);
            timeView.Text = HistoryDetailFacade.GetDurationTextForPeriod(periodId);

            expListView = FindViewById<ExpandableListView>(Resource.Id.main_container);

            // Must run before the adapter is created, because the adapter's constructor takes the
            // two lists.
            GetListData(periodId);

            listAdapter = new ExpandableListAdapter(this, listDataHeader, listDataChild, periodId);

            expListView.SetAdapter(listAdapter);

            FnClickEvents();
            setDynamicHeightExp(expListView);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Android.Resource.Id.Home)
            {
                this.Finish();
                return true;
            }
            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// Adds up the measured heights of the visible rows plus the dividers between them and
        /// fixes that as the list's height. mListview.Count covers group rows plus the child rows
        /// of open groups. For example, three rows of 80 px with 2 px dividers give 80*3 + 2*2 =
        /// 244.
        /// </summary>
        public static void setDynamicHeightExp(Android.Widget.ExpandableListView mListview)
        {
            Android.Widget.IListAdapter mAdapter = mListview.Adapter;
            if (mListview == null)
            {
                return;
            }
            int totalHeight = 0;
            int listWidth = mListview.Width;
            int desiredWidth = View.MeasureSpec.MakeMeasureSpec(listWidth, MeasureSpecMode.Unspecified);
            for (int i = 0; i < mListview.Count; i++)
            {
                View listItem = mAdapter.GetView(i, null, mListview);
                if (listItem != null)
                {
                    // An UNSPECIFIED width spec and a 0 height spec, which also means unspecified,
                    // measure each row at its wanted size.
                    listItem.Measure(desiredWidth, 0);
                    totalHeight += listItem.MeasuredHeight;
                }
            }
            var @params = mListview.LayoutParameters;
            @params.Height = totalHeight + (mListview.DividerHeight * (mAdapter.Count - 1));
            mListview.LayoutParameters = @params;
            mListview.RequestLayout();
        }

        void FnClickEvents()
        {
            expListView.ChildClick += (sender, e) =>
            {
            };

            expListView.GroupExpand += (sender, e) =>
            {
                // Opening a new group collapses the one opened before, so only one group stays
                // open.
                if (e.GroupPosition != previousGroup)
                    expListView.CollapseGroup(previousGroup);
                previousGroup = e.GroupPosition;

                // Resized after each expand because the number of visible rows has changed.
                setDynamicHeightExp(expListView);
            };

            expListView.GroupCollapse += (sender, e) =>
            {
                setDynamicHeightExp(expListView);
            };
        }

        void GetListData(string periodId)
        {
            // Adding child data
            listDataHeader = new List<string>();

            listDataChild = new Dictionary<string, List<string>>();
            var list = HistoryDetailFacade.GetCleaningForPeriod(periodId);

            foreach (var item in list)
            {
                // The header has the form 'date and time|area unit|id'. The id keeps headers
                // unique when two runs share a time and an area, which matters because
                // Dictionary.Add throws on a duplicate key.
                var sHeader = item.LocalizedDateAndTimeText() + "|";
                sHeader = sHeader + item.CleanedArea.LocalizedAreaText() + " " + CleaningSessionsHandler.LocalizedAreaUnitText + "|" + item.Id;

                listDataHeader.Add(sHeader);

                // Runs without a session get a header but no child, so the adapter shows them
                // without an arrow.
                if (item.CleaningSession != null)
                {
                    List<string> child = new List<string>();
                    child.Add(item.Id);
                    listDataChild.Add(sHeader, child);

                }
            }
        }
    }
}
