/*
 * Edits one weekday entry of the cleaning schedule: its start time, whether the robot cleans the
 * whole map or chosen zones of one map, and the power mode used. OnCreate reads the weekday, map
 * position, time and zone flag from the intent and calls renderPage, which wires the controls,
 * picks a map and calls SelectMap to fill the ScheduleAdapter's three parallel lists of zones,
 * checked flags and power modes. Choosing another map restarts this activity with a new intent
 * instead of refilling the adapter. The confirm button runs SaveSchedule, which writes the
 * controls back into the entry and saves it, using the fields Hour, Minute, weekday, pos and maps
 * that the earlier steps set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V7.Widget;
using Android.Support.V7.Widget.Helper;
using Android.Views;
using Android.Widget;
using Bratazo.Common;
using Bratazo.Common.InteractiveMaps;
using TelsaRio.Common;
using TelsaRio.Common.Capabilities;
using TelsaRio.Common.Common;
using TelsaRio.Common.Common.Model;
using TelsaRio.Common.Functionallity;
using TelsaRio.Common.InteractiveMaps;

namespace TelsaRio.Droid
{
    [Activity(Label = "DetailSchedule", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, Theme="@style/BratazoUtilityTheme")]
    public class DetailScheduleActivity : ActivityWithBackbutton, XamarinItemTouchHelper.IOnStartDragListener
    {
        /// <summary>
        /// Created once in InitAdapter and used by OnStartDrag to start dragging a zone row.
        /// </summary>
        private ItemTouchHelper mItemTouchHelper;
        private ScheduleAdapter adapter;
        /// <summary>
        /// Hour and Minute come from the intent or the saved entry, are changed by the time picker,
        /// and are written back only in SaveSchedule.
        /// </summary>
        int Hour;
        int Minute;
        /// <summary>
        /// Index into the schedule's Entries for the day being edited.
        /// </summary>
        int weekday;
        private RadioButton radioButtonComplete;
        private RadioButton radioButtonZones;
        private TextView editMaps;
        /// <summary>
        /// Index into maps of the chosen map; -1 means none chosen yet, which
        /// DisableZoneChoiseIfNoMap turns into whole-map mode.
        /// </summary>
        int pos = -1;
        /// <summary>
        /// Set from the ZONE extra, which ChoiceMap sets to true when it restarts the activity for
        /// a newly chosen map.
        /// </summary>
        bool zonemode = false;
        /// <summary>
        /// Loaded in renderPage from the interactive maps handler; pos, MAPPOS and SaveSchedule all
        /// index into this list.
        /// </summary>
        List<GuiMap> maps;

        /// <summary>
        /// Hands a row to the touch helper; this works only after InitAdapter has created
        /// mItemTouchHelper.
        /// </summary>
        public void OnStartDrag(RecyclerView.ViewHolder viewHolder)
        {
            mItemTouchHelper.StartDrag(viewHolder);
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.ActivityDetailSchedule);

            // A missing extra gives 0, the first entry. For -1 the page edits entry 0, shows the
            // title view, and leaves Hour, Minute and pos at 0, 0 and -1 because the else branch
            // is skipped.
            weekday = Intent.GetIntExtra("WEEKDAY", 0);
            if (weekday == -1)
            {
                weekday = 0;
                FindViewById(Resource.Id.title).Visibility = ViewStates.Visible;
            }
            else
            {
                pos = Intent.GetIntExtra("MAPPOS", -1);
                // Missing HOUR or MINUTE extras fall back to the entry's stored time, e.g. an
                // entry at 8:30 with no extras gives Hour 8 and Minute 30.
                Hour = Intent.GetIntExtra("HOUR", CleaningSchedule.Instance.RobotSchedule2.Entries[weekday].Hour);
                Minute = Intent.GetIntExtra("MINUTE", CleaningSchedule.Instance.RobotSchedule2.Entries[weekday].Minute);
            }

            zonemode = Intent.GetBooleanExtra("ZONE", false);

            UiHelper.ConfigureGUI(this, FindViewById<ViewGroup>(Resource.Id.topcontainer));
            renderPage();

            // Runs after renderPage so it overrides the whole-map state that renderPage and
            // DisableZoneChoiseIfNoMap may set; Save is then allowed only if some zone is checked.
            if (zonemode)
            {
                radioButtonZones.Checked = true;
                DisableZoneChoice(false);
                if (adapter != null)
                    EnableSave(adapter.ExistCheckedZones());
                else
                    EnableSave(false);
            }
        }

        protected override void OnResume()
        {
            base.OnResume();
        }

        private void ChoiceMap()
        {
            // Opens the map chooser. Cancel does nothing; Ok starts a fresh copy of this activity
            // with the same weekday and time, UiHelper.pos as MAPPOS and ZONE set, then finishes
            // this one, so the new map's zones are loaded from scratch.
            UiHelper.ChoiceMap(this, delegate
            {
                                             // Nothing  to do
                                         },
                                         delegate
                                             {
                                                 var intent = new Intent(Application.Context, typeof (DetailScheduleActivity));
                                                 intent.PutExtra("WEEKDAY", weekday);
                                                 intent.PutExtra("MAPPOS", UiHelper.pos);
                                                 intent.PutExtra("HOUR", Hour);
                                                 intent.PutExtra("MINUTE", Minute);
                                                 intent.PutExtra("ZONE", true);
                                                 StartActivity(intent);
                                                 Finish();
                                             },
                                         Language.Get("Cancel"),
                                         Language.Get("Ok")
                );
        }

        /// <summary>
        /// Fills the adapter for maps[pos]: first the zones already scheduled in the entry, checked
        /// and with their saved power modes, then each clean-type zone not yet scheduled,
        /// unchecked. Items, mSelectedItems and mPowerModes are appended together so index i names
        /// the same zone in all three. Needs pos to be a valid index into maps.
        /// </summary>
        private void SelectMap()
        {           
            InitAdapter();            
            DisableZoneChoice(false);
            var zoneNodeList = new List<Zone>();
            FindViewById(Resource.Id.infoLabelZone).Visibility = ViewStates.Gone;
            FindViewById(Resource.Id.zoneTable).Visibility = ViewStates.Visible;

            // First we need to add zones on the schedule entry
            for (int i = 0; i < CleaningSchedule.Instance.Schedule.Entries[weekday].GoZoneIds.Count; i++)
            {
                var entry = CleaningSchedule.Instance.Schedule.Entries[weekday];
                // A scheduled id that matches no zone, or more than one, is skipped, so that zone
                // and its saved mode drop out of the list.
                var zones = maps[pos].Zones.Where((zone) => zone.Id == entry.GoZoneIds[i]);
                if (zones != null && zones.Count() == 1)
                {
                    adapter.Items.Add(zones.First());
                    adapter.mSelectedItems.Add(true);
                    if (entry.PowerModes != null)
                    {
                        // PowerModes is indexed in step with GoZoneIds, so the i-th saved mode
                        // belongs to the i-th saved zone.
                        adapter.mPowerModes.Add(entry.PowerModes[i]);
                    }
                    else
                    {
                        int force;
                        // With no saved modes the default comes from the robot: its current power
                        // level when it reports power levels, otherwise 1 when eco mode is on and
                        // 2 when it is off.
                        if (RobotManager.Instance.Scope.Data.Capabilities?.PowerLevels != null)
                        {
                            force = (int)RobotManager.Instance.Scope.Data.PowerLevel;
                        }
                        else
                        {
                            force = (RobotManager.Instance.Scope.Data.Settings.EcoMode) ? 1 : 2;
                        }
                        adapter.mPowerModes.Add(force);
                    }
                }
            }

            // Now add items that are not selected
            foreach (var zone in maps[pos].Zones.Where((zone) => zone.ZoneType == ZoneType.Clean))
            {
                // Zones already in GoZoneIds are left out here because the first loop listed them;
                // with no GoZoneIds at all every clean zone is offered.
                if (CleaningSchedule.Instance.Schedule.Entries[weekday].GoZoneIds != null)
                {
                    bool found = false;
                    foreach (var zoneid in CleaningSchedule.Instance.Schedule.Entries[weekday].GoZoneIds)
                    {
                        if (zone.Id == zoneid)
                            found = true;
                    }

                    if (!found)
                        zoneNodeList.Add(zone);
                }
                else
                {
                    zoneNodeList.Add(zone);
                }
            }

            // Load the rest of zones
            foreach (var zone in zoneNodeList)
            {
                adapter.Items.Add(zone);
                adapter.mSelectedItems.Add(false);
                // Unscheduled zones get the same robot-derived default mode as above, so a zone
                // ticked later has a mode to save.
                int force = 0;
                if (RobotManager.Instance.Scope.Data.Capabilities?.PowerLevels != null)
                {
                    force = (int) RobotManager.Instance.Scope.Data.PowerLevel;
                }
                else
                {
                    force = (RobotManager.Instance.Scope.Data.Settings.EcoMode) ? 1 : 2;
                }
                adapter.mPowerModes.Add(force);
            }

            editMaps.Text = maps[pos].DisplayName;
            // Save starts enabled only if at least one listed zone is checked.
            EnableSave(adapter.ExistCheckedZones());

            adapter.NotifyDataSetChanged();

            // With no zones on this map the empty list is hidden and the info label is shown
            // instead.
            if (maps[pos].Zones == null || maps[pos].Zones.Count == 0)
            {
                FindViewById(Resource.Id.infoLabelZone).Visibility = ViewStates.Visible;
                FindViewById(Resource.Id.zoneTable).Visibility = ViewStates.Gone;
                adapter.NotifyDataSetChanged();
            }
        }

        /// <summary>
        /// Builds the page once from OnCreate: shows the time, wires the time picker, radio buttons
        /// and buttons, loads maps and chooses pos, then sets the starting radio and power state.
        /// radioButtonComplete and radioButtonZones are looked up here, so nothing may read them
        /// before this method runs.
        /// </summary>
        private void renderPage()
        {
            // Only the "LANNEREL" brand build colours the time red.
            bool lannerel = String.Equals(GetString(Resource.String.build_brand), "LANNEREL");
            FindViewById<TextView>(Resource.Id.textTime).Text = "";
            // Pads both parts to two digits, e.g. Hour 7 and Minute 5 show as 07:05.
            FindViewById<TextView>(Resource.Id.schedule_time).Text = string.Format("{0:00}:{1:00}", Hour, Minute);
            if (lannerel)
            {
                FindViewById<TextView>(Resource.Id.schedule_time).SetTextColor(this.Resources.GetColor(Resource.Color.red_border));
            }
            FindViewById<TextView>(Resource.Id.schedule_time).Click += (sender, e) =>
            {
                // The picker runs in 24-hour mode; its result only updates the fields and the
                // label, and is stored when SaveSchedule runs.
                TimePickerDialog dlg = new TimePickerDialog(this, (s2, e2) =>
                {
                    Hour = (byte)e2.HourOfDay;
                    Minute = (byte)e2.Minute;
                    FindViewById<TextView>(Resource.Id.schedule_time).Text = string.Format("{0:00}:{1:00}", Hour, Minute);
                }, Hour, Minute, true);

                // Show does not block, so Save is re-evaluated from the current mode as the dialog
                // opens, not after a time is picked.
                dlg.Show();
                if (adapter != null)
                    EnableSave(adapter.ExistCheckedZones() || radioButtonComplete.Checked);
                else
                    EnableSave(radioButtonComplete.Checked);
            };

            // Only entries 0 to 6 get a body text and a screen title from the entry.
            if (weekday < 7)
            {
                FindViewById<TextView>(Resource.Id.textTime).Text = CleaningSchedule.Instance.RobotSchedule2.Entries[weekday].BodyText();
                Title = CleaningSchedule.Instance.RobotSchedule2.Entries[weekday].ScreenTitle();
            }

            // Starts in whole-map layout; on a fresh page adapter is still null, so only the views
            // change.
            DisableZoneChoice(true);
            radioButtonComplete = FindViewById<RadioButton>(Resource.Id.completeMapRadioButton);
            // Whole-map mode needs no zone, so Save is always allowed.
            radioButtonComplete.Click += (sender, e) =>
            {
                DisableZoneChoice(true);
                EnableSave(true);
            };

            radioButtonZones = FindViewById<RadioButton>(Resource.Id.zonesRadioButton);
            radioButtonZones.Click += (sender, e) =>
            {
                // Zone mode allows Save only once at least one zone is checked.
                DisableZoneChoice(false);
                if (adapter != null)
                    EnableSave(adapter.ExistCheckedZones());
                else
                    EnableSave(false);
            };

            // Picking any power mode is enough to allow Save.
            FindViewById<RadioButton>(Resource.Id.normalModeRadioButton).Click += (sender, e) =>
            {
                EnableSave(true);
            };

            FindViewById<RadioButton>(Resource.Id.ecoModeRadioButton).Click += (sender, e) =>
            {
                EnableSave(true);
            };

            FindViewById<RadioButton>(Resource.Id.boostModeRadioButton).Click += (sender, e) =>
            {
                EnableSave(true);
            };

            List<string> mapList = new List<string>();
            maps = Common.InteractiveMaps.InteractiveMapsHandler.CurrentInstance().GuiMaps;
            // Either way Save starts disabled here; later steps such as SelectMap or the
            // custom-play block may enable it.
            if (maps == null || maps.Count == 0)
            {
                FindViewById(Resource.Id.infoLabelMaps).Visibility = ViewStates.Visible;
                FindViewById(Resource.Id.mapSelectLayout).Visibility = ViewStates.Gone;
                EnableSave(false);
            }
            else
            {
                FindViewById(Resource.Id.infoLabelMaps).Visibility = ViewStates.Gone;
                FindViewById(Resource.Id.mapSelectLayout).Visibility = ViewStates.Visible;
                EnableSave(false);
            }

            editMaps = FindViewById<TextView>(Resource.Id.editMaps);

            // A pos from MAPPOS means ChoiceMap chose the map, so it is loaded directly; otherwise
            // the map whose Id equals the entry's PersistentMapId is searched for, with the first
            // map as a fallback.
            if (pos >= 0)
            {
                radioButtonZones.Checked = true;
                SelectMap();
            }
            else
            {
                int i = 0;
                foreach (var map in maps)
                {
                    string displayName = map.DisplayName;
                    mapList.Add(displayName);
                    // pos keeps the index of the matching map and SelectMap runs for each match.
                    if (map.Id == CleaningSchedule.Instance.RobotSchedule2.Entries[weekday].PersistentMapId)
                    {
                        editMaps.Text = map.DisplayName;
                        pos = i;
                        SelectMap();
                    }
                    ++i;
                }

                // No match and at least one map: the first map is shown and its zones loaded.
                if (pos < 0 && maps.Count > 0)
                {
                    editMaps.Text = maps[0].DisplayName;
                    pos = 0;
                    SelectMap();
                }
            }

            // The map chooser opens only while zone mode is selected.
            FindViewById(Resource.Id.mapSelectLayout).Click += (sender, e) =>
            {
                if (radioButtonZones.Checked)
                    ChoiceMap();
            };

            // This overrides the radio state set above: an entry with no PersistentMapId, or with
            // no map to choose, always opens in whole-map mode.
            DisableZoneChoiseIfNoMap();
            // Power level support.
            if (CapabilitiesExtensions.IsActive(Capability.CustomPlay))
            {
                // With custom play, Save starts enabled and the power controls show the entry's
                // first saved mode, or the robot's default when the list is missing, empty or
                // starts with 0.
                EnableSave(true);
                PowerLevel force;
                var modes = CleaningSchedule.Instance.RobotSchedule2.Entries[weekday].PowerModes;
                if (RobotManager.Instance.Scope.Data.Capabilities?.PowerLevels != null)
                {
                    // For example, a saved list {3} checks the boost button, while {0} or no list
                    // falls back to the robot's current power level.
                    if (modes == null || modes.Count == 0 || modes[0] == 0)
                    {
                        force = RobotManager.Instance.Scope.Data.PowerLevel;
                    }
                    else
                    {
                        force = (PowerLevel) modes[0];
                    }
                    if (force == PowerLevel.Medium)
                    {
                        FindViewById<RadioButton>(Resource.Id.normalModeRadioButton).Checked = true;
                    }
                    if (force == PowerLevel.Low)
                    {
                        FindViewById<RadioButton>(Resource.Id.ecoModeRadioButton).Checked = true;
                    }
                    if (force == PowerLevel.High)
                    {
                        FindViewById<RadioButton>(Resource.Id.boostModeRadioButton).Checked = true;
                    }
                }
                else
                {   
                    // Without power levels only the eco switch is shown; it is checked when the
                    // resulting level is Medium and cleared for any other level.
                    if (modes == null || modes.Count == 0 || modes[0] == 0)
                    {
                        if (RobotManager.Instance.Scope.Data.Settings.EcoMode)
                        {
                            force = PowerLevel.Medium;
                        }
                        else
                        {
                            force = PowerLevel.Low;
                        }
                    }
                    else
                    {
                        force = (PowerLevel) modes[0];
                    }

                    if (force == PowerLevel.Medium)
                    {
                        FindViewById<Switch>(Resource.Id.ecoModeSwitch).Checked = true;
                    }
                    else
                    {
                        FindViewById<Switch>(Resource.Id.ecoModeSwitch).Checked = false;
                    }
                }
            }

            // Cancel closes the page without writing anything to the schedule.
            FindViewById<Button>(Resource.Id.cancelButtom).Click += (sender, e) =>
                    {
                        Finish();
                    };

            FindViewById<Button>(Resource.Id.confirmButton).Click += (sender, e) =>
                    {
                        SaveSchedule();
                    };
        }

        /// <summary>
        /// Writes the time, target and power modes into the weekday's entry in
        /// CleaningSchedule.Instance.Schedule, saves the whole schedule and closes the page.
        /// </summary>
        private void SaveSchedule()
        {
            CleaningSchedule.Instance.Schedule.Entries[weekday].Minute = Minute;
            CleaningSchedule.Instance.Schedule.Entries[weekday].Hour = Hour;

            var normalpower = FindViewById<RadioButton>(Resource.Id.normalModeRadioButton);
            var ecopower = FindViewById<RadioButton>(Resource.Id.ecoModeRadioButton);
            var boostpower = FindViewById<RadioButton>(Resource.Id.boostModeRadioButton);
            var ecoswitch = FindViewById<Switch>(Resource.Id.ecoModeSwitch);

            // Mode codes are PowerLevel values, as renderPage shows a saved entry: 1 = eco (Low),
            // 2 = normal (Medium), 3 = boost (High); a checked eco switch is shown from 2. Any
            // checked power radio button overrides the value taken from the switch.
            int force = 0;
            // The eco switch is read only with custom play and no power levels; in every other
            // case force stays 0 unless a power radio button is checked.
            if (CapabilitiesExtensions.IsActive(Capability.CustomPlay))
            {
                if (RobotManager.Instance.Scope.Data.Capabilities?.PowerLevels == null)
                {
                    if (ecoswitch.Checked)
                        force = 2;
                    else
                        force = 1;
                }
            }
            if (normalpower.Checked)
            {
                force = 2;
            }
            if (ecopower.Checked)
            {
                force = 1;
            }
            if (boostpower.Checked)
            {
                force = 3;
            }
            // Complete map
            if (FindViewById<RadioButton>(Resource.Id.completeMapRadioButton).Checked)
            {
                // Whole-map mode clears the map and zone ids and stores one mode for the whole
                // run.
                CleaningSchedule.Instance.Schedule.Entries[weekday].PersistentMapId = null;
                CleaningSchedule.Instance.Schedule.Entries[weekday].GoZoneIds = null;
                CleaningSchedule.Instance.Schedule.Entries[weekday].PowerModes = new List<int> {force};
            }
            else // specific zones
            {
                // Zone mode needs adapter and pos from SelectMap. It stores the map id and, for
                // each checked row in adapter order, its zone id and mode at the same index; with
                // no row checked both lists are saved empty.
                CleaningSchedule.Instance.Schedule.Entries[weekday].PersistentMapId = maps[pos].Id;
                CleaningSchedule.Instance.Schedule.Entries[weekday].GoZoneIds = new List<string>();
                CleaningSchedule.Instance.Schedule.Entries[weekday].PowerModes = new List<int>();

                for (int i = 0; i < adapter.Items.Count; i++)
                {
                    if (adapter.mSelectedItems[i])
                    {
                        CleaningSchedule.Instance.Schedule.Entries[weekday].GoZoneIds.Add(adapter.Items[i].Id);
                        CleaningSchedule.Instance.Schedule.Entries[weekday].PowerModes.Add(adapter.mPowerModes[i]);
                    }
                }
            }
            CleaningSchedule.Instance.SaveSchedule();
            Finish();
        }

        private void DisableZoneChoiseIfNoMap()
        {
            // Locks map selection when the entry has no persistent map or no map was chosen.
            if (CleaningSchedule.Instance.Schedule.Entries[weekday].PersistentMapId == null || pos < 0)
            {
                // This branch selects whole-map mode and dims the map row to 40% and disables it
                // so the chooser cannot be opened.
                radioButtonComplete.Checked = true;
                DisableZoneChoice(true);
                FindViewById<LinearLayout>(Resource.Id.mapSelectLayout).Alpha = 0.4f;
                FindViewById<LinearLayout>(Resource.Id.mapSelectLayout).Enabled = false;
            }
            else
            {
                // An entry tied to a map with pos set opens in zone mode with the map row fully
                // visible and enabled.
                radioButtonZones.Checked = true;
                DisableZoneChoice(false);
                FindViewById<LinearLayout>(Resource.Id.mapSelectLayout).Alpha = 1.0f;
                FindViewById<LinearLayout>(Resource.Id.mapSelectLayout).Enabled = true;
            }
        }

        /// <summary>
        /// Creates the adapter once; later calls return early so the lists SelectMap builds stay on
        /// the same adapter. The layout manager and drag callback are attached only when no touch
        /// helper exists yet.
        /// </summary>
        private void InitAdapter()
        {
            if (adapter != null)
                return;

            adapter = new ScheduleAdapter(this);
            var recyclerView = FindViewById<RecyclerView>(Resource.Id.recyclerView);
            recyclerView.HasFixedSize = true;
            recyclerView.SetAdapter(adapter);

            if (mItemTouchHelper == null)
            {
                recyclerView.SetLayoutManager(new LinearLayoutManager(this));
                Android.Support.V7.Widget.Helper.ItemTouchHelper.Callback sitHCB = new XamarinItemTouchHelper.SimpleItemTouchHelperCallback(adapter);
                mItemTouchHelper = new ItemTouchHelper(sitHCB);
                mItemTouchHelper.AttachToRecyclerView(recyclerView);
            }
        }

        public void EnableSave(bool enable)
        {
            // A disabled Save button stays visible at half opacity.
            var save = FindViewById<Button>(Resource.Id.confirmButton);
            if (enable)
            {
                save.Alpha = 1.0f;
                save.Enabled = true;
            }
            else
            {
                save.Alpha = 0.5f;
                save.Enabled = false;
            }
        }

        /// <summary>
        /// True switches to whole-map layout, false to zone layout. With custom play, whole-map
        /// mode hides the map row and shows the power radio group when the robot reports power
        /// levels, else the eco switch; zone mode hides both and shows the map row. Without custom
        /// play only the map row's opacity changes. The list and the adapter's enable flag follow
        /// the mode.
        /// </summary>
        private void DisableZoneChoice(bool disable)
        {
            if (disable)
            {
                if (CapabilitiesExtensions.IsActive(Capability.CustomPlay))
                {
                    if (RobotManager.Instance.Scope.Data.Capabilities?.PowerLevels != null)
                    {
                        FindViewById(Resource.Id.ecoLayout).Visibility = ViewStates.Gone;
                        FindViewById(Resource.Id.powerLayout).Visibility = ViewStates.Visible;
                    }
                    else
                    {
                        FindViewById(Resource.Id.ecoLayout).Visibility = ViewStates.Visible;
                        FindViewById(Resource.Id.powerLayout).Visibility = ViewStates.Gone;
                    }
                    FindViewById(Resource.Id.mapSelectLayout).Visibility = ViewStates.Gone;
                }
                else
                {
                    FindViewById<LinearLayout>(Resource.Id.mapSelectLayout).Alpha = 0.4f;
                }

                FindViewById(Resource.Id.list_container).Enabled = false;
                FindViewById<RecyclerView>(Resource.Id.recyclerView).Enabled = false;

                if (adapter != null)
                    adapter.enable = false;
            }
            else
            {
                if (CapabilitiesExtensions.IsActive(Capability.CustomPlay))
                {
                    FindViewById(Resource.Id.powerLayout).Visibility = ViewStates.Gone;
                    FindViewById(Resource.Id.ecoLayout).Visibility = ViewStates.Gone;
                    FindViewById(Resource.Id.mapSelectLayout).Visibility = ViewStates.Visible;
                    FindViewById<LinearLayout>(Resource.Id.mapSelectLayout).Alpha = 1.0f;
                }
                else
                {
                    FindViewById<LinearLayout>(Resource.Id.mapSelectLayout).Alpha = 1.0f;
                }

                FindViewById(Resource.Id.list_container).Enabled = true;
                FindViewById<RecyclerView>(Resource.Id.recyclerView).Enabled = true;

                if (adapter != null)
                    adapter.enable = true;
            }
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // To handle back button.
            if (item.ItemId == Android.Resource.Id.Home)
            {
                // The toolbar home button closes the page without saving.
                Finish();
                return true;
            }

            return base.OnOptionsItemSelected(item);
        }
    }
}
