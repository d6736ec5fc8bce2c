/*
 * Defines plain row models for lists and an adapter that shows TableItem headings in a Wi-Fi list.
 * The adapter reads straight from the list the caller passed in rather than keeping its own copy,
 * and each item's id is simply its row position.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using System.Collections.Generic;

namespace TelsaRio.Droid
{
    public class TableItem
    {
        public string Heading { get; set; }
        public string SubTitle { get; set; }
    }

    public class ScheduleTableItem
    {
        public bool check { get; set; }
        public string weekday { get; set; }
        public int hour { get; set; }
        public int minute { get; set; }
    }


    public class WiFiAdapter : BaseAdapter<TableItem>
    {
        List<TableItem> items;
        Activity context;

        public WiFiAdapter(Activity context, List<TableItem> items) : base()
        {
            this.context = context;
            this.items = items;
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override TableItem this[int position]
        {
            get { return items[position]; }
        }

        public override int Count
        {
            get { return items.Count; }
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            TableItem item = items[position];

            View view = convertView;
            // A recycled convertView is reused; only when none is given is the row layout
            // inflated, with no parent.
            if (view == null) // no view to re-use, create new
                view = context.LayoutInflater.Inflate(Resource.Layout.customWiFiListViewItem, null);

            TextView textView = view.FindViewById<TextView>(Resource.Id.wifiItemHeading);
            // The heading is set in the regular font loaded from assets; this row does not show
            // SubTitle.
            var robotModelFont = Typeface.CreateFromAsset(context.Assets, "fonts/Regular.otf");
            var robotFamilyFont = Typeface.CreateFromAsset(context.Assets, "fonts/SemiBold.otf");
            textView.SetTypeface(robotModelFont, TypefaceStyle.Normal);
            textView.Text = item.Heading;

            return view;
        }
    }


}
