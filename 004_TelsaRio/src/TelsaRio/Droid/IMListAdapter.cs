/*
 * Lists GuiMap values by display name. Assigning guimaps replaces the list and refreshes the view.
 * Tapping a row starts InteractiveMapsActivity with that map's Id under the extra IMMap.
 */
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using TelsaRio.Common.InteractiveMaps;

namespace TelsaRio.Droid
{
    /// <summary>
    /// One row per saved map; tapping a row opens the map in InteractiveMapsActivity.
    /// </summary>
    public class IMListAdapter : BaseAdapter<GuiMap>
    {
        private readonly Activity context;
        private List<GuiMap> maps = new List<GuiMap>();

        public IMListAdapter(Activity context)
        {
            this.context = context;
        }

        public List<GuiMap> guimaps
        {
            get { return maps; }
            set
            {
                maps = value;
                NotifyDataSetChanged();
            }
        }

        public override GuiMap this[int position] => maps[position];

        public override int Count => maps.Count;

        public override long GetItemId(int position)
        {
            // The id is the position, so an id belongs to a row, not to a particular map.
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var view = convertView ?? context.LayoutInflater.Inflate(Resource.Layout.IMListItem, null);
            view.FindViewById<TextView>(Resource.Id.title).Text = maps[position].DisplayName;
            view.Click += (sender, e) =>
            {
                var intent = new Intent(context, typeof(InteractiveMapsActivity));
                // The map is read from the maps field when the row is tapped. A list assigned
                // after the row was drawn therefore decides which Id is sent.
                intent.PutExtra("IMMap", maps[position].Id);
                context.StartActivity(intent);
            };
            return view;
        }
    }
}
