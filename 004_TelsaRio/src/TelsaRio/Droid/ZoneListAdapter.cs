/*
 * Shows each map zone as a header row of an expandable list, with its title, a go or no-go status
 * icon taken from the zone's type, an arrow for the expanded state and an edit button. A header's
 * position is also its index into the map manager's GUI zones, so the title list and that zone
 * list must keep the same order. Every group reports zero children, so the child rows with their
 * clean and avoid radio buttons are not requested by the list. Tapping a header or its edit button
 * marks that zone on the activity and opens its properties.
 */
namespace TelsaRio.Droid
{
    using System;
    using System.Collections.Generic;
    using Android.App;
    using Android.Graphics;
    using Android.Views;
    using Android.Widget;
    using TelsaRio.InteractiveMaps;
    using Bratazo.Common.InteractiveMaps;

    /// <summary>
    /// An adapter class for the expendable list views.
    /// </summary>
    public class ZoneListAdapter : BaseExpandableListAdapter
    {
        /// <summary>
        /// Supplies the layout inflater and the font assets; the constructor stores the same
        /// activity again as IMActivity.
        /// </summary>
        private Activity _context;

        /// <summary>
        /// Its guimap.GuiZones list is read by group position, so entry n there must be the zone
        /// titled by header n.
        /// </summary>
        private InteractiveMapManager mapManager;

        /// <summary>
        /// Holds one title per group; GroupCount and GetGroup both read this list by position.
        /// </summary>
        private List<string> _listDataHeader; // header titles
        private Dictionary<string, List<string>> _listDataChild;

        private InteractiveMapsActivity IMActivity;

        /// <summary>
        /// Initializes a new instance of the <see cref="ZoneListAdapter"/> class.
        /// </summary>
        /// <param name="context">Context holding the list view to show.</param>
        /// <param name="listDataHeader">A list providing the main title for each plan / map.</param>
        /// <param name="listChildData">Providing the header as a key and list of child items containing all relevant data.</param>
        /// <param name="mManager">Map manager indicating which map is in scope.</param>
        public ZoneListAdapter(Activity context, List<string> listDataHeader,
            Dictionary<string, List<string>> listChildData, InteractiveMapManager mManager)
        {
            // The cast throws InvalidCastException for any other activity type, so a wrong context
            // fails here at construction.
            IMActivity = (InteractiveMapsActivity)context;
            mapManager = mManager;
            _context = context;
            _listDataHeader = listDataHeader;
            _listDataChild = listChildData;
        }

        /// <inheritdoc/>
        public override int GroupCount
        {
            get
            {
                return _listDataHeader.Count;
            }
        }

        /// <inheritdoc/>
        public override long GetGroupId(int groupPosition)
        {
            // Ids equal positions, and HasStableIds returns false, so the list does not treat them
            // as lasting across data changes.
            return groupPosition;
        }

        /// <inheritdoc/>
        public override bool HasStableIds
        {
            get
            {
                return false;
            }
        }

        /// <inheritdoc/>
        public override Java.Lang.Object GetChild(int groupPosition, int childPosition)
        {
            return null;
        }

        /// <inheritdoc/>
        public override long GetChildId(int groupPosition, int childPosition)
        {
            return childPosition;
        }

        /// <inheritdoc/>
        public override int GetChildrenCount(int groupPosition)
        {
            // Zero for every group, so expanding a header adds no rows beneath it.
            return 0;
        }

        /// <inheritdoc/>
        public override View GetChildView(int groupPosition, int childPosition, bool isLastChild,
            View convertView, ViewGroup parent)
        {
            ChildViewHolder viewHolder = null;
            // A recycled row keeps its holder in Tag; a new view is inflated when there is no row
            // or its tag is not a ChildViewHolder.
            View view = convertView;
            if (view != null)
                viewHolder = view.Tag as ChildViewHolder;

            if (viewHolder == null)
            {
                viewHolder = new ChildViewHolder();
                view = _context.LayoutInflater.Inflate(Resource.Layout.imzonelistitem, null);
                viewHolder.radioGo = view.FindViewById<RadioButton>(Resource.Id.z_go);
                viewHolder.radioNoGo = view.FindViewById<RadioButton>(Resource.Id.z_nogo);
                view.Tag = viewHolder;
            }

            // Only Clean ticks the go button; every other zone type ticks no-go.
            if (mapManager.guimap.GuiZones[groupPosition].zoneRef.ZoneType == ZoneType.Clean)
            {
                viewHolder.radioGo.Checked = true;
            }
            else
            {
                viewHolder.radioNoGo.Checked = true;
            }

            // Each button writes its type straight into the zone and refreshes the activity's
            // bottom sheet, so the sheet shows the new type at once.
            viewHolder.radioGo.Click += (s, e) =>
            {
                mapManager.guimap.GuiZones[groupPosition].zoneRef.ZoneType = ZoneType.Clean;
                IMActivity.RefreshBottomSheet();
            };

            viewHolder.radioNoGo.Click += (s, e) =>
            {
                mapManager.guimap.GuiZones[groupPosition].zoneRef.ZoneType = ZoneType.Avoid;
                IMActivity.RefreshBottomSheet();
            };

            return view;
        }

        /// <inheritdoc/>
        public override Java.Lang.Object GetGroup(int groupPosition)
        {
            return _listDataHeader[groupPosition];
        }

        /// <inheritdoc/>
        public override View GetGroupView(int groupPosition, bool isExpanded,
            View convertView, ViewGroup parent)
        {
            HeaderViewHolder viewHolder = null;
            string headerTitle = (string)GetGroup(groupPosition);
            View view = convertView;
            Typeface typeFace = Typeface.CreateFromAsset(_context.Assets, "fonts/Regular.otf");

            if (view != null)
                viewHolder = view.Tag as HeaderViewHolder;

            if (viewHolder == null)
            {
                viewHolder = new HeaderViewHolder();
                view = _context.LayoutInflater.Inflate(Resource.Layout.imzonelistitemheader, null);
                viewHolder.ListHeader = (view.FindViewById(Resource.Id.headerTitle) as TextView);
                viewHolder.indicator = view.FindViewById<ImageView>(Resource.Id.arrowImageView);
                viewHolder.edit = view.FindViewById<Button>(Resource.Id.btnEdit);
                viewHolder.ListHeader.SetTypeface(typeFace, TypefaceStyle.Normal);
                viewHolder.edit.SetTypeface(typeFace, TypefaceStyle.Normal);
                view.Tag = viewHolder;

                // Tapping the row and tapping the edit button both mark the zone and open its
                // properties. The handlers are added once per view and read the group it shows
                // now, so a recycled header opens its current zone only.
                var layout = view.FindViewById<RelativeLayout>(Resource.Id.layout);
                layout.Click += (object sender, EventArgs e) => { ShowEdit(viewHolder.groupPosition); };
                view.FindViewById<View>(Resource.Id.btnEdit).Click += (object sender, EventArgs e) =>
                {
                    ShowEdit(viewHolder.groupPosition);
                };
            }
            // This is set on every bind because the click handlers above are added once per view
            // and read this field when they fire. For example, a header reused from group 0 for
            // group 4 then opens zone 4.
            viewHolder.groupPosition = groupPosition;

            // With no GUI zones, the status icon keeps the image the layout or the recycled view
            // already had. Otherwise groupPosition must be a valid index into that list.
            if (mapManager.guimap.GuiZones.Count > 0)
            {
                if (mapManager.guimap.GuiZones[groupPosition].zoneRef.ZoneType == ZoneType.Clean)
                {
                    view.FindViewById<ImageView>(Resource.Id.statusImageView).SetImageResource(Resource.Drawable.iczonegoactive);
                }
                else
                {
                    view.FindViewById<ImageView>(Resource.Id.statusImageView).SetImageResource(Resource.Drawable.iczonenogoactive);
                }
            }

            // The comma split only tests whether a comma is present; a title that has one is cut
            // at the first '|'. For example, "Kitchen,2|x" shows "Kitchen,2", while "Hall|x" has
            // no comma and shows whole.
            var displayValue = headerTitle.Split(',', StringSplitOptions.None);

            if (displayValue.Length > 1)
            {
                viewHolder.ListHeader.Text = headerTitle.Split('|', StringSplitOptions.None)[0];
            }
            else
            {
                viewHolder.ListHeader.Text = headerTitle;
            }

            // The arrow is set on each bind because a recycled view may come from a group in the
            // other state.
            if (isExpanded)
            {
                viewHolder.indicator.SetImageResource(Resource.Drawable.Arrow_down);
            }
            else
            {
                viewHolder.indicator.SetImageResource(Resource.Drawable.Arrow_right);
            }

            return view;
        }

        /// <summary>
        /// Sets the activity's marked zone and its id on v from the same GUI zone, invalidates v,
        /// then opens the properties of that zone.
        /// </summary>
        private void ShowEdit(int groupPosition)
        {
            IMActivity.v.currentMarkedZone = mapManager.guimap.GuiZones[groupPosition];
            IMActivity.v.markedZoneId = IMActivity.v.currentMarkedZone.zoneRef.Id;
            IMActivity.v.Invalidate();
            IMActivity.ShowZoneprop(mapManager.guimap.GuiZones[groupPosition]);
        }

        /// <inheritdoc/>
        public override bool IsChildSelectable(
            int groupPosition, int childPosition)
        {
            return true;
        }

        /// <summary>
        /// Kept in the header view's Tag; groupPosition is rewritten on each bind for the click
        /// handlers.
        /// </summary>
        private class HeaderViewHolder : Java.Lang.Object
        {
            public TextView ListHeader { get; set; }

            public TextView ListHeaderRight { get; set; }

            public ImageView indicator { get; set; }

            public Button edit { get; set; }

            public int groupPosition { get; set; }
        }

        private class ChildViewHolder : Java.Lang.Object
        {
            public RadioGroup radioG { get; set; }

            public RadioButton radioGo { get; set; }

            public RadioButton radioNoGo { get; set; }
        }
    }
}
