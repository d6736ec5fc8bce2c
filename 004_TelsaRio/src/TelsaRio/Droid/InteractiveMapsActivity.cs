/*
 * Shows one map, picked by the "IMMap" intent extra, as a MapZoneEditView above a bottom sheet
 * that lists the map's zones and holds forms for creating and editing them. The add button has the
 * view make a new rectangle zone and keeps it in guizone while the create form is open. The name
 * fields, the tab switch and the category picker write straight into that zone. Create returns to
 * the list, and cancel also deletes the zone from the map manager. Leaving by back or home saves
 * the view's pan, zoom and rotation and calls UpdateCloud, except while the create form is open:
 * then the creation is cancelled instead.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.Design.Widget;
using Android.Support.V7.App;
using Android.Views;
using Android.Widget;
using Bratazo.Common.InteractiveMaps;
using TelsaRio.Common;
using TelsaRio.Common.Common;
using TelsaRio.Common.Functionallity;
using TelsaRio.Common.InteractiveMaps;
using TelsaRio.InteractiveMaps;
using static Android.Widget.ExpandableListView;
using static Bratazo.Common.InteractiveMaps.RoomCategory;



namespace TelsaRio.Droid
{
    [Activity(ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, Theme = "@style/BratazoAppCompat", Label = "", WindowSoftInputMode = SoftInput.AdjustPan)]
    public class InteractiveMapsActivity : AppCompatActivity
    {
        /// <summary>
        /// Container of the bottom sheet. Its peek height is 200 in list mode and 500 while a
        /// zone's edit form is shown.
        /// </summary>
        public LinearLayout sheet;
        public BottomSheetBehavior bottomSheetBehavior;
        /// <summary>
        /// Built from mapUUID in OnCreate. It supplies the display name, rotation and zones, and
        /// receives zone deletions and the saved view state.
        /// </summary>
        public InteractiveMapManager mapManager;
        /// <summary>
        /// A new adapter is made on every RefreshBottomSheet call rather than the old one being
        /// updated.
        /// </summary>
        public ZoneListAdapter listAdapter;
        public ExpandableListView expListView;
        /// <summary>
        /// One entry per GuiZone, holding the zone's name in map order. listDataChild below is
        /// never filled, so the list has headers only.
        /// </summary>
        List<string> listDataHeader;
        Dictionary<string, List<string>> listDataChild;
        /// <summary>
        /// Stays null until OnCreate creates it, which happens after the first RefreshBottomSheet;
        /// RefreshMap and MarkZone check for null because of that.
        /// </summary>
        public MapZoneEditView v = null;
        public string mapUUID;
        private TextView editTextCategory;
        private EditText editTextName;
        private EditText editTextAvoidName;
        /// <summary>
        /// The zone being created, set by the add button. While it is set, the name fields and tab
        /// changes write into it, and CancelZoneProp deletes it by id.
        /// </summary>
        private GuiZone guizone = null;
        /// <summary>
        /// Copy of the vertices of the zone whose edit form was opened, made in ShowZoneprop. The
        /// undo button restores from it.
        /// </summary>
        List<MapPoint> undoImageVertices;

        /// <summary>
        /// Reads the id the map view currently marks; v must already have been created in OnCreate.
        /// </summary>
        public string markedZoneId()
        {
            return v.markedZoneId;
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.interactive_map_layout);

            UiHelper.ConfigureGUI(this, FindViewById<CoordinatorLayout>(Resource.Id.main_content));

            Android.Support.V7.Widget.Toolbar toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);

            // The map id must be read before the manager is built, because the toolbar title comes
            // from the manager's map.
            mapUUID = Intent.GetStringExtra("IMMap");
            mapManager = new InteractiveMapManager(mapUUID);

            SetSupportActionBar(toolbar);
            SupportActionBar.Title = mapManager.guimap.DisplayName;
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            SupportActionBar.SetHomeButtonEnabled(true);

            sheet = FindViewById<LinearLayout>(Resource.Id.bottom_sheet);
            sheet.Visibility = ViewStates.Visible;

            bottomSheetBehavior = BottomSheetBehavior.From(sheet);
            bottomSheetBehavior.PeekHeight = 200;

            MyBottomSheetCallBack bottomSheetCallback = new MyBottomSheetCallBack();
            bottomSheetCallback.backref = this;
            bottomSheetBehavior.SetBottomSheetCallback(bottomSheetCallback);

            TabLayout tabLayout = FindViewById<TabLayout>(Resource.Id.tabs);
            expListView = FindViewById<ExpandableListView>(Resource.Id.exp_list);

            // Runs before v exists, so the list is filled but RefreshMap skips the redraw.
            RefreshBottomSheet();

            // The stored rotation is in radians and is converted to degrees, truncated to an int;
            // for example π/2 gives 90 and 1.0 rad gives 57.
            int rotation = (int)((mapManager.guimap.Rotation * 180) / Math.PI);

            v = new MapZoneEditView(this, rotation);

            SeekBar seekBar = FindViewById<SeekBar>(Resource.Id.seekbar);
            seekBar.ProgressChanged += delegate (object sender, SeekBar.ProgressChangedEventArgs e) {
                if (e.FromUser)
                {
                    v.SetRotation((e.Progress - 180));
                    v.Invalidate();
                }
            };

            // The bar's progress is the angle plus 180, so 90 degrees is progress 270 and progress
            // 0 is -180. The handler acts only on FromUser, so setting the progress here does not
            // rotate the view a second time.
            seekBar.Progress = rotation + 180;


            LinearLayout mapLayout = FindViewById<LinearLayout>(Resource.Id.Map_layout);
            editTextCategory = FindViewById<TextView>(Resource.Id.editTextCategory);
            // The gray hint is used only when the BrandName string resource equals this literal.
            if (GetString(Resource.String.BrandName).Equals("AEG")) {
                editTextCategory.SetHintTextColor(Android.Graphics.Color.Gray);
            }

            editTextName = FindViewById<Android.Widget.EditText>(Resource.Id.editTextName);
            // Typing copies the name into the zone being created; nothing happens when no creation
            // is pending.
            editTextName.TextChanged += delegate (object sender, Android.Text.TextChangedEventArgs e) {
                if (guizone != null)
                {
                    guizone.zoneRef.Name = editTextName.Text;
                }
            };

            editTextAvoidName = FindViewById<Android.Widget.EditText>(Resource.Id.editTextAvoidName);
            // Both name fields write the same Name property, so the last one edited wins.
            // Switching tabs copies again from the field that belongs to the chosen tab.
            editTextAvoidName.TextChanged += delegate (object sender, Android.Text.TextChangedEventArgs e) {
                if (guizone != null)
                {
                    guizone.zoneRef.Name = editTextAvoidName.Text;
                }
            };

            mapLayout.AddView(v);

            FloatingActionButton buttonadd = FindViewById<FloatingActionButton>(Resource.Id.buttonadd);
            buttonadd.Click += delegate {
                // The add button does nothing while the create form is already open, so a second
                // tap cannot start another zone.
                if (FindViewById<LinearLayout>(Resource.Id.zonesform).Visibility != ViewStates.Visible)
                {
                    // Without the avoid-zone capability the tab header is only dimmed; choosing
                    // the avoid tab is bounced back in TabSelected.
                    if (RobotManager.Instance.CapabilityAvoidZones)
                    {
                        FindViewById<View>(Resource.Id.tabsHeader).Alpha = 1;
                    }
                    else
                    {
                        FindViewById<View>(Resource.Id.tabsHeader).Alpha = .5f;
                    }
                    // The warning appears when the map has no zones yet, and creation continues
                    // after it.
                    if (mapManager.guimap.Zones.Count == 0)
                    {
                        AlertMessage.Show(this, "", Language.Get("Zones_CreateFirstZone_Warning_Android"), null);
                    }
                    // Rect mode is set before CreateGuiZone, and the new zone starts with an empty
                    // name.
                    v.SetMode(MapZoneEditView.mapmode.Rect);
                    guizone = v.CreateGuiZone();
                    guizone.zoneRef.Name = "";

                    FindViewById<LinearLayout>(Resource.Id.buttons_create_zone).Visibility
             = ViewStates.Visible;
                    FindViewById<LinearLayout>(Resource.Id.zonesform).Visibility
                    = ViewStates.Visible;
                    FindViewById<LinearLayout>(Resource.Id.zoneListLayout).Visibility
                    = ViewStates.Gone;
                    FindViewById<LinearLayout>(Resource.Id.zoneTypeForm).Visibility
                    = ViewStates.Visible;
                    FindViewById<LinearLayout>(Resource.Id.zoneTypeAvoidForm).Visibility
                           = ViewStates.Gone;
                    // The form is reset to the clean tab with all fields empty. The name field
                    // stays disabled until Addzon fills in a category.
                    tabLayout.GetTabAt(0).Select();
                    editTextAvoidName.Text = "";
                    editTextName.Text = "";
                    editTextCategory.Text = "";
                    editTextName.Enabled = false;
                    bottomSheetBehavior.State = BottomSheetBehavior.StateExpanded;
                }
            };

            Button cancelCreateZone = FindViewById<Button>(Resource.Id.cancelCreateZone);
            cancelCreateZone.Click += delegate {
                CancelZoneProp();
            };

            Button createZoneButton = FindViewById<Button>(Resource.Id.createZone);
            // Validation depends on the tab: clean zones need both category and name, and avoid
            // zones need the avoid name. On failure the warning is shown and the form stays open.
            // The zone was already created by the add button, so success only hides the form and
            // rebuilds the list.
            createZoneButton.Click += delegate {
                if (tabLayout.SelectedTabPosition == 0)
                {
                    if (editTextCategory.Text.Length == 0 || editTextName.Text.Length == 0)
                    {
                        AlertMessage.Show(this, "", Language.Get("Zones_NoCategory_Warning"), null);
                        return;
                    }
                }
                else if (tabLayout.SelectedTabPosition == 1)
                {
                    if (editTextAvoidName.Text.Length == 0)
                    {
                        AlertMessage.Show(this, "", Language.Get("Zones_NoAvoidZoneName_Warning"), null);
                        return;
                    }
                }
                FindViewById<LinearLayout>(Resource.Id.buttons_create_zone).Visibility
                    = ViewStates.Gone;
                FindViewById<LinearLayout>(Resource.Id.zonesform).Visibility
                    = ViewStates.Gone;
                FindViewById<LinearLayout>(Resource.Id.zoneListLayout).Visibility
                    = ViewStates.Visible;
                FindViewById<LinearLayout>(Resource.Id.zoneTypeForm).Visibility
                    = ViewStates.Gone;
                FindViewById<LinearLayout>(Resource.Id.zoneTypeAvoidForm).Visibility
                    = ViewStates.Gone;
                RefreshBottomSheet();
            };



            // Tab 0 makes the pending zone a Clean zone named from editTextName. Tab 1 makes it an
            // Avoid zone named from editTextAvoidName, but only with the capability; without it
            // the selection is forced back to tab 0 and a notice is shown.
            tabLayout.TabSelected += delegate (object sender, TabLayout.TabSelectedEventArgs e) {
                TabLayout.Tab tab = e.Tab;
                if (tabLayout.SelectedTabPosition == 0)
                {
                    FindViewById<LinearLayout>(Resource.Id.zoneTypeForm).Visibility = ViewStates.Visible;
                    FindViewById<LinearLayout>(Resource.Id.zoneTypeAvoidForm).Visibility = ViewStates.Gone;
                    if (guizone != null)
                    {
                        guizone.zoneRef.ZoneType = ZoneType.Clean;
                        guizone.zoneRef.Name = editTextName.Text;
                    }

                }
                else
                {
                    if (RobotManager.Instance.CapabilityAvoidZones)
                    {
                        FindViewById<LinearLayout>(Resource.Id.zoneTypeForm).Visibility = ViewStates.Gone;
                        FindViewById<LinearLayout>(Resource.Id.zoneTypeAvoidForm).Visibility = ViewStates.Visible;
                        if (guizone != null)
                        {
                            guizone.zoneRef.ZoneType = ZoneType.Avoid;
                            guizone.zoneRef.Name = editTextAvoidName.Text;
                        }
                    }
                    else
                    {
                        tabLayout.GetTabAt(0).Select();
                        AlertMessage.Show(this, Language.Get("Zones_AvoidZoneComing_Title"), Language.Get("Zones_AvoidZoneComing_Body"), null);
                    }
                }

                // Redraws the map after every tab change so the zone's type change becomes
                // visible.
                v.Invalidate();
            };

            editTextCategory.FocusChange += delegate {
            };

            // Tapping the category field opens the category picker instead of the keyboard; the
            // chosen category also sets the name.
            editTextCategory.Click += delegate {
                Addzon();
            };
            editTextCategory.Selected = true;
            editTextName.Enabled = false;

            ImageView zoneNameClick = FindViewById<ImageView>(Resource.Id.ZoneNameClick);
            // Renames the currently marked zone, so it needs v.currentMarkedZone to be set, as it
            // is while the edit form is open. The callback reads the entered text from
            // UiHelper.inputtext and then rebuilds the list so the new name appears there.
            zoneNameClick.Click += delegate {
                UiHelper.InputDialog(v.Context, null,
                    new Action(() =>
                    {
                        v.currentMarkedZone.zoneRef.Name = UiHelper.inputtext;
                        FindViewById<TextView>(Resource.Id.ZoneNameView).Text = UiHelper.inputtext;
                        RefreshBottomSheet();
                    }),
                    Language.Get("Zones_ZoneName"),
                    v.currentMarkedZone.zoneRef.Name,
                    Language.Get("Cancel"),
                    Language.Get("Ok")
                );
            };

            Button remove = FindViewById<Button>(Resource.Id.removenZoneProp);
            remove.Click += delegate {
                // The warning text is chosen in order: a zone used in a schedule gets the schedule
                // warning first, otherwise Clean and Avoid zones get their own text.
                String ExtraText = "";
                if (v.currentMarkedZone.existInSchedule())
                {
                    ExtraText = Language.Get("Zones_DeleteZoneWithCleanings_Warning_Sept");
                }
                else if (v.currentMarkedZone.zoneRef.ZoneType == ZoneType.Clean)
                {
                    ExtraText = Language.Get("Zones_DeleteZone_Warning");
                }
                else
                {
                    ExtraText = Language.Get("Zones_DeleteAvoidZone_Warning");
                }

                // The first callback does nothing. The second deletes the marked zone through the
                // view, rebuilds the list and returns to list mode.
                UiHelper.PresentYesOrNo(this, v.currentMarkedZone.Name , ExtraText,
                     () => { }, () =>
                   {
                       v.DeleteObj();
                       RefreshBottomSheet();
                       ShowZoneList();
                   });
            };
            Button undoLastChange = FindViewById<Button>(Resource.Id.undoLastChange);
            undoLastChange.Click += delegate {
                // The saved vertices are copied into new MapPoint objects instead of being shared,
                // so later edits to the zone cannot change the snapshot. The zone is then unmarked
                // and the list shown.
                v.currentMarkedZone.ImageVertices = new List<MapPoint>();
                foreach(MapPoint p in undoImageVertices)
                {
                    v.currentMarkedZone.ImageVertices.Add(new MapPoint(p.X,p.Y));
                }
                v.markedZoneId = "";
                v.currentMarkedZone = null;
                v.Invalidate();
                ShowZoneList();

            };
            Button done = FindViewById<Button>(Resource.Id.doneNZoneProp);
            // Done keeps the edited vertices and only clears the mark before going back to the
            // list.
            done.Click += delegate {
                v.markedZoneId = "";
                v.currentMarkedZone = null;
                v.Invalidate();
                ShowZoneList();

            };

        }


        /// <summary>
        /// Returns the sheet to list mode and deletes the pending zone from the manager. It is only
        /// reached while the create buttons are visible, which the add button arranges only after
        /// setting guizone.
        /// </summary>
        private void CancelZoneProp()
        {
            FindViewById<LinearLayout>(Resource.Id.buttons_create_zone).Visibility
                = ViewStates.Gone;
            FindViewById<LinearLayout>(Resource.Id.zonesform).Visibility
                = ViewStates.Gone;
            FindViewById<LinearLayout>(Resource.Id.zoneListLayout).Visibility
                = ViewStates.Visible;
            FindViewById<LinearLayout>(Resource.Id.zoneTypeForm).Visibility
                = ViewStates.Gone;
            FindViewById<LinearLayout>(Resource.Id.zoneTypeAvoidForm).Visibility
                = ViewStates.Gone;
            mapManager.DeleteZone(guizone.zoneRef.Id);
            RefreshBottomSheet();
            v.markedZoneId = "";
        }




        /// <summary>
        /// The first callback, for cancel, is empty. The second reads the chosen name and category
        /// key from UiHelper's static fields, fills both the category and name fields, and enables
        /// the name field.
        /// </summary>
        private void Addzon()
        {
            UiHelper.AddZon(this,
                new System.Action(() =>
                {
                }),
                new System.Action(() =>
                {
                    editTextCategory.Text = UiHelper.zoneName;
                    editTextName.Text = UiHelper.zoneName;
                    if (guizone != null)
                    {
                        guizone.zoneRef.Name = editTextName.Text;
                        // Enum.Parse throws if the key is not a RoomCategory member name. The cast
                        // sets the category on the pending zone before the map is redrawn.
                        guizone.zoneRef.RoomCategory = (RoomCategory)Enum.Parse(typeof(RoomCategory), UiHelper.zoneCategoryKey);
                        RefreshMap();
                    }

                    FindViewById<EditText>(Resource.Id.editTextName).Enabled = true;
                }),
                Language.Get("Cancel"),
                Language.Get("Ok"));
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.settings_menu, menu);
            return base.OnCreateOptionsMenu(menu);
        }

        public void RefreshMap()
        {
            if (v != null)
            {
                v.Invalidate();
            }
        }

        /// <summary>
        /// Opens a zone's edit form only when a zone is given and no creation is in progress;
        /// otherwise it falls back to the zone list. The vertex snapshot for undo is taken here,
        /// before any edit.
        /// </summary>
        public void ShowZoneprop(GuiZone gzone)
        {
            if(gzone != null && FindViewById<LinearLayout>(Resource.Id.buttons_create_zone).Visibility == ViewStates.Gone)
            {
                undoImageVertices = new List<MapPoint>();
                foreach (MapPoint p in gzone.ImageVertices)
                {
                    undoImageVertices.Add(new MapPoint(p.X, p.Y));
                }
                // The peek height is raised to 500 and the sheet collapsed, so the edit form shows
                // without fully expanding the sheet.
                bottomSheetBehavior.PeekHeight = 500;
                bottomSheetBehavior.State = BottomSheetBehavior.StateCollapsed;
                FillEditProp(gzone);
                FindViewById<LinearLayout>(Resource.Id.editZoneform).Visibility
                    = ViewStates.Visible;
                FindViewById<LinearLayout>(Resource.Id.zoneListLayout).Visibility
                    = ViewStates.Gone;
                FindViewById<View>(Resource.Id.buttonadd).Visibility = ViewStates.Gone;

            }
            else
            {
                ShowZoneList();
            }

        }

        /// <summary>
        /// Restores list mode and its 200 peek height; the sheet's expanded or collapsed state is
        /// not changed.
        /// </summary>
        private void ShowZoneList()
        {
                bottomSheetBehavior.PeekHeight = 200;
                FindViewById<LinearLayout>(Resource.Id.editZoneform).Visibility
                    = ViewStates.Gone;
                FindViewById<LinearLayout>(Resource.Id.zoneListLayout).Visibility
                    = ViewStates.Visible;
                FindViewById<View>(Resource.Id.buttonadd).Visibility = ViewStates.Visible;
        }

        private void FillEditProp(GuiZone guiZone)
        {
            FindViewById<TextView>(Resource.Id.ZoneNameView).Text = guiZone.zoneRef.Name;
            

            // Any type other than Clean is shown as an avoid zone.
            if (guiZone.zoneRef.ZoneType == ZoneType.Clean)
            {
                FindViewById<TextView>(Resource.Id.ZoneTypeTextview).Text = Language.Get("Zones_CleanZone");
                FindViewById<ImageView>(Resource.Id.ZoneTypeImageView).SetImageResource(Resource.Drawable.ic_cleanzone);

            }
            else
            {
                FindViewById<TextView>(Resource.Id.ZoneTypeTextview).Text = Language.Get("Zones_AvoidZone");
                FindViewById<ImageView>(Resource.Id.ZoneTypeImageView).SetImageResource(Resource.Drawable.ic_avoidzone);

            }


        }

        public void ShowConfirm()
        {
            FindViewById<LinearLayout>(Resource.Id.zoneListLayout).Visibility = ViewStates.Visible;
            }
        /// <summary>
        /// Rebuilds the list data and attaches a new adapter, then redraws the map so the list and
        /// the drawing show the same zones.
        /// </summary>
        public void RefreshBottomSheet()
        {
            GetListData();
            listAdapter = new ZoneListAdapter(this, listDataHeader, listDataChild,mapManager);
            expListView.SetAdapter(listAdapter);
            RefreshMap();
        }


        void GetListData()
        {
            listDataHeader = new List<string>();
            listDataChild = new Dictionary<string, List<string>>();

            // If the manager, its map or the zone list is null, the list simply stays empty.
            if (mapManager?.guimap?.GuiZones != null)
            {
                foreach (GuiZone gz in mapManager.guimap.GuiZones)
                {
                    listDataHeader.Add(gz.zoneRef.Name);
                }
            }

        }


        public override void OnBackPressed()
        {
            // While a zone is being created, back cancels that creation and stays here; otherwise
            // the map is saved before the default back handling.
            if(FindViewById<LinearLayout>(Resource.Id.buttons_create_zone).Visibility == ViewStates.Visible)
            {
                CancelZoneProp();
            }
            else
            {
                SaveMap();
                base.OnBackPressed();
            }

        }

        /// <summary>
        /// Copies the view's pan and zoom into the map, which must be an InteractiveMap or the cast
        /// throws. The rotation is stored as radians: 90 degrees gives π/2. UpdateCloud is then
        /// called with the map's values.
        /// </summary>
        private void SaveMap()
        {
            ((InteractiveMap)mapManager.guimap.Map).posX = v._posX;
            ((InteractiveMap)mapManager.guimap.Map).posY = v._posY;
            ((InteractiveMap)mapManager.guimap.Map).scaleFactor = v._scaleFactor;
            mapManager.guimap.Rotation = (float)(v.CanvasRotation * Math.PI / 180);
            mapManager.guimap.UpdateCloud();
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {

            switch (item.ItemId)
            {
                case Android.Resource.Id.Home:
                    // Home behaves like back, but closes the activity with Finish.
                    if (FindViewById<LinearLayout>(Resource.Id.buttons_create_zone).Visibility == ViewStates.Visible)
                    {
                        CancelZoneProp();
                    }
                    else
                    {
                        SaveMap();
                        Finish();
                    }
                    return true;

                case Resource.Id.menu_help_button:
                    Intent help = new Intent(this, typeof(HelpActivity));
                    // The help screen gets a different context key depending on whether the
                    // InteractiveMaps capability is active.
                    if(TelsaRio.Common.Capabilities.CapabilitiesExtensions.IsActive(TelsaRio.Common.Capabilities.Capability.InteractiveMaps))
                    {
                        help.PutExtra("ContextHelp", "Zones");
                    }
                    else
                    {
                        help.PutExtra("ContextHelp", "Zones_Sept");
                    }
                    
                    StartActivityForResult(help, 0);
                    return true;


                default:
                    return base.OnOptionsItemSelected(item);
            }

        }

        /// <summary>
        /// Highlights the zone with this id; before the view exists the call does nothing.
        /// </summary>
        internal void MarkZone(string id)
        {
            if (v != null)
            {
               
                v.markedZoneId = id;
                v.Invalidate();
            }

        }

        /// <summary>
        /// Registered on the bottom sheet in OnCreate. It keeps a reference to the activity, and
        /// both of its overrides have empty bodies.
        /// </summary>
        public class MyBottomSheetCallBack : BottomSheetBehavior.BottomSheetCallback
        {
            public InteractiveMapsActivity backref;
      
            public override void OnSlide(View bottomSheet, float slideOffset)
            {
             
            }

            public override void OnStateChanged(View bottomSheet, int newState)
            {
              
            }
        }
    }

}
