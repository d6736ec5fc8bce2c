/*
 * Lets the user pick a map and some of its cleaning zones, then sends a custom clean request for
 * them to the robot. OnCreate reads an optional map index from the intent, and renderPage loads
 * the maps, picks one (the given index, else the map of the schedule's first entry, else the first
 * map) and calls SelectMap. SelectMap fills the shared ScheduleAdapter with that map's clean
 * zones, plus one power mode and one unselected flag per zone. Choosing another map restarts the
 * activity with the new index rather than updating this screen. Save collects the selected zones
 * with their power modes, closes the screen when the request succeeds and shows the error when it
 * fails.
 */
namespace TelsaRio.Droid
{
    using System;
    using Android.Content;
    using Android.Graphics.Drawables;
    using Android.Support.V7.Widget;
    using Android.Support.V7.Widget.Helper;
    using System.Collections.Generic;
    using System.Linq;
    using Android.Widget;
    using Android.Views;
    using TelsaRio.Common.Common;
    using TelsaRio.Common.Functionallity;
    using TelsaRio.Common.InteractiveMaps;
    using Bratazo.Common.InteractiveMaps;

    /// <summary>
    /// Custom play activity.
    /// </summary>
    [Android.App.Activity(Label = "@string/Schedule_CustomCleaning_Header", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, Theme = "@style/BratazoUtilityTheme")]
    public class CustomPlayActivity : ActivityWithBackbutton, XamarinItemTouchHelper.IOnStartDragListener
    {
        /// <summary>
        /// Created once in InitAdapter and used by OnStartDrag to start dragging a row; it is null
        /// until a map has been selected.
        /// </summary>
        ItemTouchHelper mItemTouchHelper;
        ScheduleAdapter adapter;
        TextView editMaps;
        /// <summary>
        /// Index into maps of the shown map; -1 when the intent carried no MAPPOS, which makes
        /// renderPage choose a map itself.
        /// </summary>
        int pos;
        /// <summary>
        /// Taken from InteractiveMapsHandler in renderPage; pos indexes this list.
        /// </summary>
        List<GuiMap> maps;

        /// <summary>
        /// Forwards a drag start to the helper attached in InitAdapter, so it only works once
        /// InitAdapter has run.
        /// </summary>
        public void OnStartDrag(Android.Support.V7.Widget.RecyclerView.ViewHolder viewHolder)
        {
            this.mItemTouchHelper.StartDrag(viewHolder);
        }

        protected override void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Read before renderPage because renderPage decides, based on pos, whether to use the
            // given map or choose one.
            pos = Intent.GetIntExtra("MAPPOS", -1);
            // The layout must be set before UiHelper.ConfigureGUI and every FindViewById call, or
            // those lookups find nothing.
            this.SetContentView(Resource.Layout.activity_schedule_choose_custom_zones);
            UiHelper.ConfigureGUI(this, this.FindViewById<ViewGroup>(Resource.Id.scheduleChooseCustomZonesActivityLinearLayout));
            renderPage();
        }

        protected override void OnResume()
        {
            base.OnResume();
        }

        void ChoiceMap()
        {
            // The cancel callback does nothing. On confirm, a new instance of this activity starts
            // with UiHelper.pos as MAPPOS and this one finishes, so the new OnCreate shows the
            // chosen map.
            UiHelper.ChoiceMap(this, () => { }, () =>
                {
                    Intent intent = new Intent(Android.App.Application.Context, typeof(CustomPlayActivity));
                    intent.PutExtra("MAPPOS", UiHelper.pos);
                    this.StartActivity(intent);
                    Finish();
                }
            , Language.Get("Cancel"), Language.Get("Ok"));
        }

        void SelectMap()
        {
            // The adapter is built only on the first call, so later calls add to the same Items
            // list instead of replacing it.
            InitAdapter();
            DisableZoneChoice(false);
            this.FindViewById<View>(Resource.Id.scheduleChooseMapNoZones).Visibility = ViewStates.Gone;
            this.FindViewById<View>(Resource.Id.scheduleChooseMapZones).Visibility = ViewStates.Visible;
            var tmpdata = maps[pos].Zones.Where(zone => zone.ZoneType == ZoneType.Clean);
            foreach (Zone cz in tmpdata)
            {
                adapter.Items.Add(cz);
                // Every zone of the map gets the same mode. Power levels reported by the robot
                // take precedence; otherwise eco mode gives 1 and anything else 2. For example,
                // three zones with no power levels and eco on add [1,1,1] to mPowerModes and
                // [false,false,false] to mSelectedItems.
                var powerMode = 0;
                if (RobotManager.Instance.Scope.Data.Capabilities?.PowerLevels != null)
                {
                    powerMode = (int)RobotManager.Instance.Scope.Data.PowerLevel;
                }
                else if (RobotManager.Instance.Scope.Data.Settings.EcoMode == true)
                {
                    powerMode = 1;
                }
                else
                {
                    powerMode = 2;
                }
                // Items, mPowerModes and mSelectedItems are parallel lists matched by index.
                // SendCustomCleanCommand reads them together, so each addition must be made to all
                // three.
                adapter.mPowerModes.Add(powerMode);
                adapter.mSelectedItems.Add(false);

            }
            editMaps.Text = maps[pos].DisplayName;
            // Save follows whatever ExistCheckedZones reports once the new rows are in.
            EnableSave(adapter.ExistCheckedZones());
            adapter.NotifyDataSetChanged();
            // A map without zones swaps the zone list for the no-zones view.
            if (maps[pos].Zones == null || maps[pos].Zones.Count == 0)
            {
                this.FindViewById<View>(Resource.Id.scheduleChooseMapNoZones).Visibility = ViewStates.Visible;
                this.FindViewById<View>(Resource.Id.scheduleChooseMapZones).Visibility = ViewStates.Gone;
                adapter.NotifyDataSetChanged();
            }
        }

        private void renderPage()
        {
            // Runs before InitAdapter, so only the views are enabled here; the adapter flag is not
            // set yet.
            DisableZoneChoice(false);
            EnableSave(false);
            maps = InteractiveMapsHandler.CurrentInstance().GuiMaps;

            editMaps = this.FindViewById<TextView>(Resource.Id.scheduleChoosePlay_ChoseMap_IV);

            // Both branches disable Save. It can only be enabled later, by SelectMap, from the
            // adapter's checked zones.
            if (maps == null || maps.Count == 0)
            {
                this.FindViewById<View>(Resource.Id.scheduleChooseMapEmpty).Visibility = ViewStates.Visible;
                this.FindViewById<View>(Resource.Id.scheduleLinearLayoutSelectMapCustom).Visibility = ViewStates.Gone;
                EnableSave(false);
            }
            else
            {
                this.FindViewById<View>(Resource.Id.scheduleChooseMapEmpty).Visibility = ViewStates.Gone;
                this.FindViewById<View>(Resource.Id.scheduleLinearLayoutSelectMapCustom).Visibility = ViewStates.Visible;
                EnableSave(false);
            }
            // check if we shall choose a map automatically
            if (pos >= 0)
            {
                SelectMap();
            }
            else
            {
                // On custom play use the current first step of robot schedule
                int i = 0;
                foreach (var it in maps)
                {
                    // Takes the map of the first entry of the robot schedule; a schedule without
                    // entries matches no map. If several maps match, SelectMap runs for each and
                    // their zones are appended.
                    if (it.Id == CleaningSchedule.Instance.RobotSchedule2.Entries.FirstOrDefault()?.PersistentMapId)
                    {
                        editMaps.Text = it.DisplayName;
                        pos = i;

                        SelectMap();
                    }
                    i++;
                }

                // Autochoise the zeroth map
                if (pos < 0 && maps.Count > 0)
                {
                    editMaps.Text = maps[0].DisplayName;
                    pos = 0;
                    SelectMap();
                }
            }



            // The map chooser opens only when at least one map exists.
            this.FindViewById<View>(Resource.Id.scheduleTimerIV).Click += (sender, e) =>
            {
                if ((maps != null) && (maps.Count > 0))
                {
                    ChoiceMap();
                }
            };

            // Cancel closes the screen without sending anything.
            this.FindViewById<Button>(Resource.Id.scheduleCancelScheduleZonesBTN).Click += (sender, e) =>
            {
                Finish();
            };

            this.FindViewById<Button>(Resource.Id.scheduleSaveScheduleZones).Click += (sender, e) =>
            {
                //Send custom clean request to robot; the screen closes once the cloud has taken it
                this.SendCustomCleanCommand();
            };
        }

        /// <summary>
        /// async void, so the caller cannot observe completion. All handling, including errors,
        /// happens inside this method.
        /// </summary>
        private async void SendCustomCleanCommand()
        {
            try
            {
                var zoneIds = new List<string>();
                var powerModes = new List<int>();

                // Walks the three parallel lists by index. For example, selections
                // [true,false,true] send the ids and power modes of rows 0 and 2, keeping their
                // order in the list.
                for (int i = 0; i < adapter.Items.Count; i++)
                {
                    if (adapter.mSelectedItems[i])
                    {
                        zoneIds.Add(adapter.Items[i].Id);
                        powerModes.Add(adapter.mPowerModes[i]);
                    }
                }

                // Runs without waiting: the save handler only starts it. The screen closes after
                // the reply, so an error is shown here on a screen that is still open.
                await RobotManager.Instance.SendCustomCleanThrows(maps[pos].Id, zoneIds, powerModes);
                // Only reached when the send completed without throwing.
                Finish();
            }
            catch (Exception ex)
            {
                // The full exception text is shown to the user and also written to the log.
                AlertMessage.ShowMessage(this, ex.ToString(), null);
                ConsoleEx.WriteLine(ex, "");
            }
        }

        /// <summary>
        /// Based on whether any map exists, dims and disables the map-selection block, or restores
        /// it to full opacity and enables it.
        /// </summary>
        void DisableZoneChoiseIfNoMap()
        {
            if (maps == null || maps.Count == 0)
            {
                DisableZoneChoice(true);
                this.FindViewById<LinearLayout>(Resource.Id.scheduleLinearLayoutSelectMapCustom).Alpha = 0.40f;
                this.FindViewById<LinearLayout>(Resource.Id.scheduleLinearLayoutSelectMapCustom).Enabled = false;
            }
            else
            {
                DisableZoneChoice(false);
                this.FindViewById<LinearLayout>(Resource.Id.scheduleLinearLayoutSelectMapCustom).Alpha = 1f;
                this.FindViewById<LinearLayout>(Resource.Id.scheduleLinearLayoutSelectMapCustom).Enabled = true;
            }
        }

        private void InitAdapter()
        {
            // Makes repeated calls harmless: the RecyclerView keeps the first adapter and its
            // single touch helper.
            if (adapter != null)
            {
                return;
            }
            adapter = new ScheduleAdapter(this);
            RecyclerView recyclerView = this.FindViewById<RecyclerView>(Resource.Id.scheduleChooseZonesRV);
            // Rows are assumed not to change the list's size, which lets the RecyclerView skip
            // relayout on item changes.
            recyclerView.HasFixedSize = true;
            recyclerView.SetAdapter(adapter);
            if (mItemTouchHelper == null)
            {
                // The layout manager and drag callback are attached together, only when no helper
                // exists yet, so dragging works on the same adapter.
                recyclerView.SetLayoutManager(new LinearLayoutManager(this));
                ItemTouchHelper.Callback callback = new XamarinItemTouchHelper.SimpleItemTouchHelperCallback(adapter);
                mItemTouchHelper = new ItemTouchHelper(callback);
                mItemTouchHelper.AttachToRecyclerView(recyclerView);
            }
        }

        /// <summary>
        /// Disabled Save is drawn at half opacity and ignores taps.
        /// </summary>
        public void EnableSave(bool enable)
        {

            Button saveButton = this.FindViewById<Button>(Resource.Id.scheduleSaveScheduleZones);
            if (enable)
            {
                saveButton.Alpha = 1f;
                saveButton.Enabled = true;
            }
            else
            {
                saveButton.Alpha = 0.5f;
                saveButton.Enabled = false;
            }
        }

        /// <summary>
        /// Dims the map block to 40% and disables the map chooser and zone list; the adapter's
        /// enable flag is updated only once the adapter exists.
        /// </summary>
        private void DisableZoneChoice(bool disable)
        {
            if (disable)
            {
                this.FindViewById<LinearLayout>(Resource.Id.scheduleLinearLayoutSelectMapCustom).Alpha = 0.40f;
                this.FindViewById<View>(Resource.Id.scheduleTimerIV).Enabled = false;
                this.FindViewById<RecyclerView>(Resource.Id.scheduleChooseZonesRV).Enabled = false;
                if (adapter != null)
                {
                    adapter.enable = false;
                }
            }
            else
            {
                this.FindViewById<LinearLayout>(Resource.Id.scheduleLinearLayoutSelectMapCustom).Alpha = 1f;
                this.FindViewById<View>(Resource.Id.scheduleTimerIV).Enabled = true;
                this.FindViewById<RecyclerView>(Resource.Id.scheduleChooseZonesRV).Enabled = true;
                if (adapter != null)
                {
                    adapter.enable = true;
                }
            }
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // The toolbar home button closes the screen the same way Cancel does.
            if (item.ItemId == Android.Resource.Id.Home)
            {
                Finish();
                return true;
            }
            return base.OnOptionsItemSelected(item);
        }
    }
}
