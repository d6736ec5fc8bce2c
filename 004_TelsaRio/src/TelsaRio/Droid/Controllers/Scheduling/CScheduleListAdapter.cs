/*
 * Binds a list of ScheduleV2Entry values to list rows. Assigning schedulentries replaces the whole
 * list and tells the list view to refresh. GetView fills each row with the entry's time and the
 * current culture's abbreviated names of its active weekdays. Tapping a row starts
 * DetailScheduleActivity with the row's position as an extra.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using Bratazo.Common.InteractiveMaps;
using TelsaRio.Common.Common;

namespace TelsaRio.Droid.Controllers.Scheduling
{
    /// <summary>
    /// One row per schedule entry with its time and weekdays; tapping a row opens it in
    /// DetailScheduleActivity.
    /// </summary>
    public class CScheduleListAdapter : BaseAdapter<ScheduleV2Entry>
    {
        private readonly Activity context;
        private List<ScheduleV2Entry> entries = new List<ScheduleV2Entry>();

        public CScheduleListAdapter(Activity context)
        {
            this.context = context;
        }

        public List<ScheduleV2Entry> schedulentries
        {
            get { return entries; }
            set
            {
                entries = value;
                NotifyDataSetChanged();
            }
        }

        public override ScheduleV2Entry this[int position] => entries[position];

        public override int Count => entries.Count;

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var entry = entries[position];
            var view = convertView ?? context.LayoutInflater.Inflate(Resource.Layout.CustomScheduleList, null);
            // Only the minute is zero-padded: hour 7 and minute 5 give "7:05".
            view.FindViewById<TextView>(Resource.Id.schedule_time).Text = $"{entry.Hour}:{entry.Minute:D2}";
            // WeekDays is walked by index. Each true slot is turned into a day name through
            // ToDayOfWeek, and false slots are dropped. With only slots 0 and 2 set, two names are
            // shown, joined by a space.
            view.FindViewById<TextView>(Resource.Id.taskDate).Text = string.Join(" ", entry.WeekDays
                .Select((on, day) => on ? CultureInfo.CurrentCulture.DateTimeFormat.GetAbbreviatedDayName(day.ToDayOfWeek()) : null).Where(name => name != null));
            view.Click += (sender, e) =>
            {
                var intent = new Intent(context, typeof(DetailScheduleActivity));
                // The WEEKDAY extra carries the list position of the row, not a day number.
                intent.PutExtra("WEEKDAY", position);
                context.StartActivity(intent);
            };
            return view;
        }
    }
}
