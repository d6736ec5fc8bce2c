/*
 * Shows and edits the connected robot's settings through RobotManager.Instance. OnCreate attaches
 * click handlers, and most of them first check the scope's availability flags before navigating or
 * sending a command. OnResume subscribes views to property changes on the robot scope and its
 * data, and OnPause disposes those subscriptions, so views are updated only while the screen is in
 * the foreground. The isActive flag follows the same resume and pause cycle so that a firmware
 * check finishing late does not show its badge. An expandable list of advanced robot information
 * is rebuilt on demand by refreshAdvInfo.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using Bratazo.Common;
using TelsaRio.Common.Common;
using TelsaRio.Common.Common.Model;
using TelsaRio.Droid.Controllers.LeftMenu;
using TelsaRio.Common.Functionallity;
using TelsaRio.Common.Services;
using Microsoft.AppCenter.Analytics;

namespace TelsaRio.Droid
{
    [Activity(Label = "@string/LeftMenu_RobotSettings", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, Theme = "@style/BratazoUtilityTheme")]
    public class RobotSettingsActivity : ActivityWithBackbutton
    {
        /// <summary>
        /// Subscriptions created in OnResume. OnPause disposes and clears them, so each resume
        /// starts with an empty list and no duplicates.
        /// </summary>
        private List<IDisposable> bindings = new List<IDisposable>();
        /// <summary>
        /// Assigned by refreshAdvInfo, which OnCreate calls before any show or hide tap can reach
        /// this field.
        /// </summary>
        private ListView advinfolist;
        private List<string> itemlist;
        /// <summary>
        /// True between OnResume and OnPause. CheckForAvailableFirmware reads it after its await.
        /// </summary>
        private bool isActive;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.robot_settings);
            UiHelper.ConfigureGUI(this, FindViewById(Resource.Id.root_view) as ViewGroup);
            FindViewById(Resource.Id.btn_robot_settings_change_robot_name).Click += (sender, e) => {
                // Taps are ignored while the robot is not available for commands. The binding in
                // OnResume also dims this row.
                if (RobotManager.Instance.Scope.IsAvailableForCommands)
                {
					Analytics.TrackEvent("Menusub:ChangeRobotName", null);
                    StartActivity(new Android.Content.Intent(this, typeof(ChangeRobotNameActivity)));
                }
            };

            // The single-toggle layout is used when the robot reports no power levels or no
            // capabilities at all. Otherwise the three-level radio group is shown.
            if (RobotManager.Instance.Scope.Data.Capabilities?.PowerLevels == null)
            {
                FindViewById<LinearLayout>(Resource.Id.robot_settings_wrapper_power_level_checkbox).Visibility = ViewStates.Visible;
                FindViewById<LinearLayout>(Resource.Id.robot_settings_wrapper_power_level_radio).Visibility = ViewStates.Gone;
            }
            else
            {
                FindViewById<LinearLayout>(Resource.Id.robot_settings_wrapper_power_level_checkbox).Visibility = ViewStates.Gone;
                FindViewById<LinearLayout>(Resource.Id.robot_settings_wrapper_power_level_radio).Visibility = ViewStates.Visible;

                PowerLevel powerLevel = RobotManager.Instance.Scope.Data.PowerLevel;
                // A power level other than these three leaves every radio button unchecked.
                if (powerLevel == PowerLevel.Low) (FindViewById<RadioButton>(Resource.Id.power_card_radio_low)).Checked = true;
                if (powerLevel == PowerLevel.Medium) (FindViewById<RadioButton>(Resource.Id.power_card_radio_medium)).Checked = true;
                if (powerLevel == PowerLevel.High) (FindViewById<RadioButton>(Resource.Id.power_card_radio_high)).Checked = true;

                // Each radio button sends its level to the robot. A failure shows an alert, but
                // the check mark is not reset here. The PowerLevel binding in OnResume sets it
                // again when the robot data changes.
                FindViewById<RadioButton>(Resource.Id.power_card_radio_low).Click += async (sender, e) =>
                {
                    try
                    {
                        await RobotManager.Instance.SetPowerLevel(PowerLevel.Low);
                    }
                    catch (Exception ex)
                    {
                        AlertMessage.ShowError(this, ex);
                    }
                };

                FindViewById<RadioButton>(Resource.Id.power_card_radio_medium).Click += async (sender, e) =>
                {
                    try
                    {
                        await RobotManager.Instance.SetPowerLevel(PowerLevel.Medium);
                    }
                    catch (Exception ex)
                    {
                        AlertMessage.ShowError(this, ex);
                    }
                };

                FindViewById<RadioButton>(Resource.Id.power_card_radio_high).Click += async (sender, e) =>
                {
                    try
                    {
                        await RobotManager.Instance.SetPowerLevel(PowerLevel.High);
                    }
                    catch (Exception ex)
                    {
                        AlertMessage.ShowError(this, ex);
                    }
                };
            }

            FindViewById(Resource.Id.btn_robot_settings_eco_mode).Click += (sender, e) =>
            {
                // The switch has already toggled when Click fires, so Checked is the requested new
                // state.
                if (RobotManager.Instance.Scope.IsRobotSettingsAvailable)
                {
                    if ((sender as Switch).Checked)
                    {
						Analytics.TrackEvent("Menusub:Eco mode on", null);
                    }
                    else
                    {
						Analytics.TrackEvent("Menusub:Eco mode off", null);
                    }
                    // Only the eco argument has a value; mute and language are passed as null.
                    SetRobotSettings((sender as Switch).Checked, null, null);
                }
            };
            FindViewById(Resource.Id.btn_robot_settings_mute).Click += (sender, e) =>
            {
                if (RobotManager.Instance.Scope.IsRobotSettingsAvailable)
                {
                    if ((sender as Switch).Checked)
                    {
						Analytics.TrackEvent("Menusub:Mute on", null);
                    }
                    else
                    {
						Analytics.TrackEvent("Menusub:Mute off", null);
                    }
                    // Only the mute argument has a value; eco and language are passed as null.
                    SetRobotSettings(null, (sender as Switch).Checked, null);
                }
            };

            FindViewById(Resource.Id.btn_robot_settings_preeditable).Click += (sender, e) =>
            {
				Analytics.TrackEvent("Menusub:Schedule", null);
                StartActivity(new Android.Content.Intent(this, typeof(ScheduleActivity)));
            };

            FindViewById(Resource.Id.robot_settings_change_language).Click += (sender, e) =>
            {
                if (RobotManager.Instance.Scope.IsAvailableForCommands)
                {
					Analytics.TrackEvent("Menusub:Robot Language", null);
                    StartActivity(new Android.Content.Intent(this, typeof(RobotLanguageActivity)));
                }
            };

            FindViewById(Resource.Id.btn_robot_settings_firmware_upgrade).Click += (sender2, e2) =>
            {
                // Requires command availability and a robot that is not offline. Otherwise the tap
                // does nothing.
                if (RobotManager.Instance.Scope.IsAvailableForCommands && RobotManager.Instance.Scope.Data.RobotStatus != RobotStatus.Offline)
                {
                    try
                    {
						Analytics.TrackEvent("Menusub:Software", null);
                        StartActivity(new Android.Content.Intent(this, typeof(FirmwareUpgradeActivity)));
                    }
                    catch (Exception ex)
                    {
                        AlertMessage.ShowError(this, ex);
                    }
                }
            };

            FindViewById(Resource.Id.robot_settings_switch_robot).Click += async (sender2, e2) =>
            {
				Analytics.TrackEvent("Menusub:Switch robot", null);
                // Waits for the disconnect behind a loading indicator before leaving the screen.
                using (AlertMessage.ShowLoadingDisposable(this))
                {
                    await RobotManager.Instance.Disconnect();
                }
                Intent intent = new Intent(this, typeof(DashboardMainActivity));
                // ClearTask together with NewTask empties the back stack, so back cannot return to
                // screens for the robot that was just disconnected.
                intent.SetFlags(ActivityFlags.ClearTask | ActivityFlags.ClearTop | ActivityFlags.NewTask);
                StartActivity(intent);
                Finish();
            };


            TextView textviewAdvinfo = FindViewById<TextView>(Resource.Id.advinfo_headline);

            // Toggles the list between Visible and Gone, and the headline switches to the opposite
            // action's text.
            FindViewById<RelativeLayout>(Resource.Id.advinfo_show_hide).Click += (sender2, e2) =>
            {

                if (advinfolist.Visibility == ViewStates.Visible)
                {
					Analytics.TrackEvent("Menusub:Hide adv info", null);
                    advinfolist.Visibility = ViewStates.Gone;
                    textviewAdvinfo.Text = GetString(Resource.String.MenuSettingsSubShowadvinfo);
                }
                else
                {
					Analytics.TrackEvent("Menusub:Show adv info", null);
                    advinfolist.Visibility = ViewStates.Visible;
                    textviewAdvinfo.Text = GetString(Resource.String.MenuSettingsSubHideadvinfo);
                }

            };

            refreshAdvInfo();

            FindViewById<ImageView>(Resource.Id.btn_refresh_adv_info).Click += (sender2, e2) =>
            {
                refreshAdvInfo();
            };

        }

        /// <summary>
        /// Rebuilds the advanced-information list from AdvancedInformation.CollectRobotInformation
        /// and replaces the adapter on each call. Each pair is shown as "key : value", so a pair
        /// ("A", "B") becomes "A : B".
        /// </summary>
        private void refreshAdvInfo()
        {
            List<KeyValuePair<string, string>> robotInfo = AdvancedInformation.CollectRobotInformation();

            advinfolist = FindViewById<ListView>(Resource.Id.advinfo_list);
            itemlist = new List<String>();

            foreach (KeyValuePair<string, string> element in robotInfo)
            {
                itemlist.Add(element.Key + " : " + element.Value);
            }

            ArrayAdapter<String> productList =
                new ArrayAdapter<String>(this, Resource.Layout.item_adv_info, itemlist);
            advinfolist.Adapter = productList;

        }

        /// <summary>
        /// async void wrapper, so errors from RobotManager.SetRobotSettings are caught here and
        /// shown as alerts instead of being lost.
        /// </summary>
        private async void SetRobotSettings(bool? ecoMode, bool? mute, string language)
        {
            try
            {
                await RobotManager.Instance.SetRobotSettings(ecoMode, mute, language);
            }
            catch (Exception ex)
            {
                AlertMessage.ShowError(this, ex);
            }
        }

        protected override void OnResume()
        {
            base.OnResume();
            isActive = true;

            // Each subscription copies one property of the robot scope or its data into a view
            // whenever that property changes. The handle goes into bindings so OnPause can end it.
            bindings.Add(NotifyHelper.Subscribe<RobotScope>(RobotManager.Instance.Scope)
                .ToProperty(context => context.RobotName)
                .OnUpdate(newValue => FindViewById<TextView>(Resource.Id.robot_settings_sub_header_change_person_name).Text = newValue)
            );

            bindings.Add(NotifyHelper.Subscribe<RobotScope>(RobotManager.Instance.Scope)
                .ToProperty(context => context.FirmwareVersionText)
                .OnUpdate(newValue => FindViewById<TextView>(Resource.Id.robot_settings_sub_header_firmware_version).Text = newValue)
            );

            // One availability flag drives the whole screen: when it is false, rows drop to half
            // opacity and the switches and power radio group are disabled. Every change also
            // starts a new firmware check.
            bindings.Add(NotifyHelper.Subscribe<RobotScope>(RobotManager.Instance.Scope)
                .ToProperty(context => context.IsRobotSettingsAvailable)
                .OnUpdate(newValue =>
                {
                    FindViewById<LinearLayout>(Resource.Id.btn_robot_settings_change_robot_name).Alpha = newValue ? 1f : 0.5f;
                    FindViewById<LinearLayout>(Resource.Id.robot_settings_wrapper_power_level_radio).Alpha = newValue ? 1f : 0.5f;
                    FindViewById(Resource.Id.power_card_radio_group).Enabled = newValue;
                    FindViewById<LinearLayout>(Resource.Id.robot_settings_wrapper_power_level_checkbox).Alpha = newValue ? 1f : 0.5f;
                    FindViewById<Switch>(Resource.Id.btn_robot_settings_eco_mode).Enabled = newValue;
                    FindViewById<LinearLayout>(Resource.Id.robot_settings_wrapper_mute).Alpha = newValue ? 1f : 0.5f;
                    FindViewById<Switch>(Resource.Id.btn_robot_settings_mute).Enabled = newValue;
                    FindViewById<LinearLayout>(Resource.Id.robot_settings_change_language).Alpha = newValue ? 1f : 0.5f;
                    FindViewById<LinearLayout>(Resource.Id.btn_robot_settings_firmware_upgrade).Alpha = newValue ? 1f : 0.5f;

                    CheckForAvailableFirmware();
                })
            );


            bindings.Add(NotifyHelper.Subscribe<RobotData>(RobotManager.Instance.Scope.Data)
                .ToProperty(context => context.PowerLevel)
                .OnUpdate(newValue =>
                {
                    if (newValue == PowerLevel.Low) (FindViewById<RadioButton>(Resource.Id.power_card_radio_low)).Checked = true;
                    if (newValue == PowerLevel.Medium) (FindViewById<RadioButton>(Resource.Id.power_card_radio_medium)).Checked = true;
                    if (newValue == PowerLevel.High) (FindViewById<RadioButton>(Resource.Id.power_card_radio_high)).Checked = true;
                })
            );

            // Missing Settings counts as false, so the eco and mute switches show off until
            // settings arrive.
            bindings.Add(NotifyHelper.Subscribe<RobotData>(RobotManager.Instance.Scope.Data)
                .ToProperty(context => context.Settings != null && context.Settings.EcoMode)
                .OnUpdate(newValue => FindViewById<Switch>(Resource.Id.btn_robot_settings_eco_mode).Checked = newValue)
            );

            bindings.Add(NotifyHelper.Subscribe<RobotData>(RobotManager.Instance.Scope.Data)
                .ToProperty(context => context.Settings != null && context.Settings.Mute)
                .OnUpdate(newValue => FindViewById<Switch>(Resource.Id.btn_robot_settings_mute).Checked = newValue)
            );

            // Missing Settings shows an empty language name.
            bindings.Add(NotifyHelper.Subscribe<RobotData>(RobotManager.Instance.Scope.Data)
                .ToProperty(context => (context.Settings == null) ? "" : context.Settings.LocalizedLanguage.DisplayName)
                .OnUpdate(newValue => FindViewById<TextView>(Resource.Id.robot_language_name).Text = newValue)
            );
        }

        /// <summary>
        /// Hides the update badge first, so a failed or negative check leaves it hidden. After the
        /// cloud call it is shown only if the update exists and the screen is still resumed. Errors
        /// are written to the console only.
        /// </summary>
        private async void CheckForAvailableFirmware()
        {
            try
            {
                FindViewById<RelativeLayout>(Resource.Id.robot_settings_firmware_version_update_badge).Visibility = ViewStates.Gone;
                bool isUpdateAvailable = await TelsaRio.Common.Common.Model.Cloud.IsFirmwareUpdateAvailable();
                if (isActive && isUpdateAvailable)
                {
                    FindViewById<RelativeLayout>(Resource.Id.robot_settings_firmware_version_update_badge).Visibility = ViewStates.Visible;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }

        protected override void OnPause()
        {
            base.OnPause();
            // Cleared before the bindings are disposed, so a firmware check still in flight will
            // not show the badge once the screen is paused.
            isActive = false;

            foreach (var bind in bindings)
            {
                bind.Dispose();
            }
            bindings.Clear();
        }
    }
}
