/*
 * Shows the weekly cleaning schedule as seven rows, one per weekday, or closes itself when the
 * loaded schedule is not V2-compatible and shows a prepared message instead. OnCreate loads the
 * schedule and then either calls SetupUI or builds that message. SetupUI inflates each row and
 * keeps it current through subscriptions on the robot scope's CleaningSchedule. Those
 * subscriptions are kept in bindings and released in OnDestroy. Checkbox and time-picker edits
 * write into CleaningSchedule.Instance.Schedule and save it, and the subscriptions repaint the
 * rows when the scope's schedule changes.
 */
using System;
using Android.Graphics;
using Android.Widget;
using Android.OS;
using Android.Views;
using Android.App;
using Android.Content;
using System.Collections.Generic;
using TelsaRio.Common.Functionallity;
using TelsaRio.Common.Services.Delta.Messages;
using System.Diagnostics;
using TelsaRio.Common.InteractiveMaps;
using Bratazo.Common.InteractiveMaps;

namespace TelsaRio.Droid 
{
    [Activity(Label = "@string/Schedule", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, Theme = "@style/BratazoUtilityTheme")]
    public class ScheduleActivity : ActivityWithBackbutton
    {
        /// <summary>
        /// Counts taps on the title. From the seventh tap on, each tap opens the custom schedule
        /// screen.
        /// </summary>
        private int clickcount;
        /// <summary>
        /// Every subscription made in SetupUI is kept here so OnDestroy can dispose it. Otherwise
        /// callbacks could keep writing into the views of a destroyed activity.
        /// </summary>
        private List<IDisposable> bindings = new List<IDisposable>();

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Set our view from the "DetailSchedulePage" layout resource
            SetContentView(Resource.Layout.DetailSchedulePage);

            UiHelper.ConfigureGUI(this, FindViewById<ViewGroup>(Resource.Id.RootContainer));

            // A load failure is swallowed, so the compatibility check below runs on whatever
            // Schedule already holds.
            try
            {
                CleaningSchedule.Instance.LoadSchedule();
            }
            catch (Exception)
            {
            }

            if (CleaningSchedule.Instance.Schedule.IsV2Compatible())
            {
                SetupUI();
            }
            else
            {
                // This message is not shown here. It is passed through SharedState to
                // MessageActivity.
                SunsetMessage sunset = new SunsetMessage
                {
                    Title = Common.Common.Language.Get("Schedule_Unavailable_Header"),
                    Body = Common.Common.Language.Get("Schedule_Unavailable_Body"),
                    ImageName = "Phase2.png",
                    DismissButtonText = Common.Common.Language.Get("NotNow_Button"),
                    LinkButtonText = Common.Common.Language.Get("Download_Button"),
                    AndroidLANNERELLink = "https://play.google.com/store/apps/details?id=com.lannerel.wellbeing&gl=SE",
                    AndroidSytavioLink = "https://play.google.com/store/apps/details?id=com.sytavio.wellbeing&gl=SE",
                };

                // Picks the brand's package name. It is used both to check whether that app is
                // installed and, if it is, as the link value.
                var packageName = Common.Common.App.IsLANNEREL ? "com.lannerel.wellbeing" : "com.sytavio.wellbeing";

                // If the app is installed, the button opens it instead of downloading it, so the
                // text, image and brand link are swapped for the package name.
                if (Util.IsAppInstalled(this, packageName))
                {
                    sunset.LinkButtonText = Common.Common.Language.Get("OpenApp_Button");
                    sunset.ImageName = "Phase1.png";

                    if (Common.Common.App.IsLANNEREL)
                    {
                        sunset.AndroidLANNERELLink = packageName;
                    }
                    else
                    {
                        sunset.AndroidSytavioLink = packageName;
                    }
                }

                // MessageActivity receives the message through this shared static field, not
                // through the intent. The "useCustomMessage" extra marks that one is waiting.
                SharedState.CustomMessage = sunset;

                Intent intent = new Intent(this, typeof(TelsaRio.Droid.MessageActivity));
                // ClearTop with NewTask, plus Finish, keeps this activity off the back stack, so
                // Back does not return to an unusable schedule.
                intent.SetFlags(ActivityFlags.ClearTop | ActivityFlags.NewTask);
                intent.PutExtra("useCustomMessage", true);
                StartActivity(intent);
                Finish();
            }
        }
            
            
        private void SetupUI()
        {

            // Tap 1 brings clickcount to 1, and tap 7 brings it to 7, which is greater than 6.
            // Every later tap also passes the check.
            FindViewById<TextView>(Resource.Id.title).Click += (sender, e) =>
            {
                if(++clickcount > 6)
                {
                    StartActivity(new Intent(this, typeof(Controllers.Scheduling.CustomScheduleActivity)));
                }
            };
            ViewGroup grid = (ViewGroup)FindViewById(Resource.Id.table);

            Typeface tf = FontHelper.GetFontRegular(Assets);
            Typeface tflight = FontHelper.GetFontLight(Assets);

            Color highlight = Resources.GetColor(Resource.Color.iOS9Blue);
            Color gray = Resources.GetColor(Resource.Color.iOS9Gray);

            // With interactive maps, RobotSchedule2 and its Entries list are created if missing,
            // so the loop below can pad it to seven entries.
            if (RobotManager.Instance.CapabilityInteractiveMaps)
            {
                if (CleaningSchedule.Instance.RobotSchedule2 == null)
                    CleaningSchedule.Instance.RobotSchedule2 = new ScheduleV2();

                if (CleaningSchedule.Instance.RobotSchedule2.Entries == null)
                    CleaningSchedule.Instance.RobotSchedule2.Entries = new List<ScheduleV2Entry>();
            }

            // One row per weekday index, 0 through 6. Each handler and binding reads Entries[i1],
            // so Schedule.Entries needs at least seven items.
            for (int i = 0; i < 7; i++)
            {
                // A C# for-loop variable is shared by every closure made in the loop. Without this
                // copy, all handlers would see 7 and index past the last entry.
                int i1 = i;
                // Pads RobotSchedule2 up to seven entries. If it holds 5, iterations 0 and 1 each
                // add one, and later iterations add none.
                if (RobotManager.Instance.CapabilityInteractiveMaps && CleaningSchedule.Instance.RobotSchedule2.Entries.Count < 7)
                {
                    ScheduleV2Entry entry = new ScheduleV2Entry();
                    CleaningSchedule.Instance.RobotSchedule2.Entries.Add(entry);
                }

                ViewGroup row = (ViewGroup)LayoutInflater.Inflate(Resource.Layout.ScheduledTaskEntry, grid, false);
                // Tags each row "day_0" to "day_6" for accessibility and lookup by weekday.
                row.ContentDescription = "day_" + i1;

                var name = row.FindViewById<TextView>(Resource.Id.taskTitle);
                var time = row.FindViewById<TextView>(Resource.Id.taskDate);
                var zones = row.FindViewById<TextView>(Resource.Id.taskZones);

                var btnEditZone = row.FindViewById<TextView>(Resource.Id.btnEditZone);

                CheckBox checkBoxOn = row.FindViewById<CheckBox>(Resource.Id.checkboxOn);

                btnEditZone.Visibility = ViewStates.Gone;
                btnEditZone.Visibility = ViewStates.Visible;

                // With interactive maps, the tap opens the per-day detail screen with the weekday
                // and marks that day enabled. Otherwise it falls back to a plain time picker.
                btnEditZone.Click += (s1, e1) =>
                {
                    if (RobotManager.Instance.CapabilityInteractiveMaps)
                    {
                        var sa = new Intent(global::Android.App.Application.Context, typeof(DetailScheduleActivity));
                        sa.PutExtra("WEEKDAY", i1);
                        sa.SetFlags(ActivityFlags.ReorderToFront);
                        StartActivity(sa);
                        CleaningSchedule.Instance.Schedule.Entries[i1].Enabled = true;
                    }
                    else
                    {
                        EditTime(i1);
                    }
                };
                btnEditZone.Visibility = ViewStates.Visible;
                // Each binding projects one value of the day's schedule entry and pushes changes
                // into this row's views. The enabled flag drives colour, font and checkbox state
                // together.
                bindings.Add(RobotManager.Instance.Scope.CleaningSchedule.Subscribe()
                             .ToProperty(e => e.Schedule.Entries[i1].Enabled)
                             .OnUpdate((v) =>
                             {
                                 this.EnableScheduleItem(v, tf, tflight, highlight, gray, name, time, zones, btnEditZone, checkBoxOn);
                             }));

                bindings.Add(RobotManager.Instance.Scope.CleaningSchedule.Subscribe()
                             .ToProperty(e => $"{e.Schedule.Entries[i1].Hour:00}:{e.Schedule.Entries[i1].Minute:00}")
                             .OnUpdate((v) =>
                             {
                                 time.Text = v;
                             }));

                bindings.Add(RobotManager.Instance.Scope.CleaningSchedule.Subscribe()
                             .ToProperty(e => e.Schedule.Entries[i1].What())
                             .OnUpdate((v) =>
                             {
                                 zones.Text = v;
                             }));
                bindings.Add(RobotManager.Instance.Scope.CleaningSchedule.Subscribe()
                             .ToProperty(e => e.Schedule.Entries[i1].WhatDay())
                             .OnUpdate((v) =>
                             {
                                 name.Text = v;
                             }));
                bindings.Add(RobotManager.Instance.Scope.CleaningSchedule.Subscribe()
                             .ToProperty(e => e.Schedule.Entries[i1].WhatTime())
                             .OnUpdate((v) =>
                             {
                                 time.Text = v;
                             }));

                checkBoxOn.CheckedChange += (sender, e) =>
                {
                    // EnableScheduleItem sets Checked from the model, which raises this event
                    // again. The equality test stops that echo from saving. IsShown limits saves
                    // to rows that are on screen.
                    if (e.IsChecked != CleaningSchedule.Instance.Schedule.Entries[i1].Enabled && ((CheckBox)sender).IsShown)
                    {
                        CleaningSchedule.Instance.Schedule.Entries[i1].Enabled = e.IsChecked;
                        CleaningSchedule.Instance.SaveSchedule();
                    }
                };

                // Tapping the time text edits that day's time directly, whatever the
                // interactive-maps capability.
                time.Click += (sender, e) => { EditTime(i1); };

                name.Typeface = tflight;
                time.Typeface = tflight;

                grid.AddView(row);
            }

            // Refreshes the header whenever the robot name changes. The second argument to
            // Language.Get is the text used when no translation is found.
            bindings.Add(new PropertySubscriber<RobotScope, string>(RobotManager.Instance.Scope, e => e.RobotName).OnUpdate((newValue) =>
            {
                FindViewById<TextView>(Resource.Id.title).Text = (string.Format(Common.Common.Language.Get("Schedule_Edit_Top", "Please set the days and time {0} will clean"), newValue));
            }));
        }

        /// <summary>
        /// Opens a 24-hour picker preset to the entry's current time. The chosen hour and minute
        /// are saved only in the callback, while Enabled is set on the in-memory entry as soon as
        /// the picker opens.
        /// </summary>
        private void EditTime(int i1)
        {
            new TimePickerDialog(this, (s2, e2) =>
            {
                CleaningSchedule.Instance.Schedule.Entries[i1].Hour = e2.HourOfDay;
                CleaningSchedule.Instance.Schedule.Entries[i1].Minute = e2.Minute;
                CleaningSchedule.Instance.SaveSchedule();
            }, CleaningSchedule.Instance.Schedule.Entries[i1].Hour, CleaningSchedule.Instance.Schedule.Entries[i1].Minute,
                          true).Show();
            CleaningSchedule.Instance.Schedule.Entries[i1].Enabled = true;
        }

        /// <summary>
        /// Styles one row for enabled or disabled. Enabled rows use the highlight colour and,
        /// except for one brand, the regular font. Disabled rows use gray and the light font.
        /// </summary>
        private void EnableScheduleItem(bool newValue, Typeface tf, Typeface tflight, Color highlight, Color gray, TextView name, TextView time, TextView zones, TextView btnEditZone, CheckBox checkBoxOn)
        {
            name.SetTextColor(newValue ? highlight : gray);
            time.SetTextColor(newValue ? highlight : gray);
            zones.SetTextColor(newValue ? highlight : gray);

            // For the Sytavio brand, enabled rows keep the light font and only change colour.
            if (String.Equals(GetString(Resource.String.Brand), "Sytavio"))
            {
                name.Typeface = tflight;
                time.Typeface = tflight;
            }
            else
            {
                name.Typeface = newValue ? tf : tflight;
                time.Typeface = newValue ? tf : tflight;
            }

            // Setting Checked here fires CheckedChange. The handler skips saving because the value
            // already matches the entry.
            checkBoxOn.Checked = newValue;
        }
        protected override void OnDestroy()
        {
            foreach (var b in bindings)
            {
                b.Dispose();
            }

            // Clearing after disposal means a second OnDestroy pass finds nothing to dispose
            // again.
            bindings.Clear();
            base.OnDestroy();
        }
    }
}
