/*
 * Builds the dashboard's slide-out menu as a vertical list of inflated cells separated by divider
 * lines. The list has two collapsible groups of nested entries and an optional shop entry.
 * OnCreateView assembles everything in a fixed top-to-bottom order through the two CreateCell
 * overloads and CreateLine, and wires each cell's click to an analytics event and to an activity,
 * a PDF, a video or a browser page. Getcountrycode supplies the region used to pick localized
 * links. While the fragment is resumed, a subscription on the robot connection state dims the
 * robot settings and interactive map cells; OnResume adds it to the bindings list and OnPause
 * disposes it from there.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Support.V4.View;
using Android.Util;
using Android.Animation;
using Android.Views;
using Android.Widget;

using Java.IO;
using Java.Util;
using Android.Net;
using Microsoft.AppCenter.Analytics;
using TelsaRio.Common.Functionallity;


namespace TelsaRio.Droid
{
    public class DashboardLeftMenuFragment : Android.Support.V4.App.Fragment
    {

        public override void OnResume()
        {
            base.OnResume();
            // The subscription handle goes into bindings so OnPause can dispose it. Each resume
            // adds a new one, so without the dispose, older handlers would keep updating the
            // cells. The cells it touches are assigned in OnCreateView, which the fragment
            // lifecycle runs before OnResume.
            bindings.Add(Common.Functionallity.NotifyHelper
                .Subscribe(RobotManager.Instance.Scope)
                .ToProperty(x => x.IsConnected)
                .OnUpdate(isConnected =>
                {
                    // Cells for a disconnected robot drop to half opacity but stay clickable.
                    // Their click handlers check the connection again and do nothing when it is
                    // down.
                    robotSettingsCell.Alpha = isConnected ? 1.0f : 0.5f;
                    interactiveMapCell.Alpha = isConnected ? 1.0f : 0.5f;
                }));
        }

        public override void OnPause()
        {
            base.OnPause();
            // Disposes every subscription added since the last pause, then empties the list so the
            // next OnResume starts from none.
            foreach (var binding in bindings)
                binding.Dispose();
            bindings.Clear();
        }


        /// <summary>
        /// Takes the region part of the UI culture name, for example "GB" from "en-GB" or "RS"
        /// from "sr-Latn-RS".
        /// </summary>
        private string Getcountrycode()
        {
            try
            {
                // get en-UK
                var twoletter_ISOLanguageName = CultureInfo.CurrentUICulture.Name;
                // A neutral culture name such as "en" has no '-', so indexing [1] throws and the
                // catch returns an empty string. A four-letter script subtag comes before the region.
                var parts = twoletter_ISOLanguageName.Split('-');
                // A culture such as "zh-Hans" has a four-letter second part and nothing after it,
                // so index 2 is out of range and the catch also yields an empty string.
                return parts[parts[1].Length == 4 ? 2 : 1];
            }
            catch (Exception e)
            {
                // Every URL helper in OnCreateView receives this empty value whenever no region
                // can be read.
                return "";
            }
        }


        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // attachToRoot is false because the fragment manager adds the returned view to the
            // container itself.
            View layout = inflater.Inflate(Resource.Layout.DashboardLeftMenuFragment, container, false);
            // Linear layout for menu-items
            LinearLayout menuItems = layout.FindViewById<LinearLayout>(Resource.Id.leftMenu_itemList);

            // Cells and divider lines are appended in call order, so the order of the calls below
            // is the order on screen.
            CreateLine(inflater, menuItems);

            // App settings
            View appSettingsCell = CreateCell(inflater, menuItems, Resource.String.LeftMenu_AppSettings, Resource.Drawable.ic_left_menu_settings, false);
            appSettingsCell.Click += (sender, e) =>
            {
                Analytics.TrackEvent("Menu:App settings");
                // Open new activity for app settings
                Intent appSettings = new Intent(Context, typeof(AppSettingsActivity));
                StartActivityForResult(appSettings, 0);
            };

            CreateLine(inflater, menuItems);
            // Interactive map
            interactiveMapCell = CreateCell(inflater, menuItems, Resource.String.InteractiveMap_TITLE, Resource.Drawable.interactive_map, false);
            // Unlike most entries, this handler sends no analytics event, and it ignores taps
            // while no robot is connected.
            interactiveMapCell.Click += (sender, e) =>
            {
                if (RobotManager.Instance.Scope.IsConnected)
                {
                    Intent mapList = new Intent(Context, typeof(IMListActivity));
                    StartActivityForResult(mapList, 0);
                }
            };

            // The message entry and its divider exist only for developer accounts; otherwise
            // MessageMapCell stays null.
            if (SharedDataManager.Instance.Data.IsDeveloper)
            {
                CreateLine(inflater, menuItems);
                MessageMapCell = CreateCell(inflater, menuItems, Resource.String.Message_title, Resource.Drawable.message_map, false);

                MessageMapCell.Click += (sender, e) =>
                {
                    Intent messageActivity = new Intent(Context, typeof(MessageActivity));
                    StartActivityForResult(messageActivity, 0);
                };
            }

            CreateLine(inflater, menuItems);

            // Robot settings
            robotSettingsCell = CreateCell(inflater, menuItems, Resource.String.LeftMenu_RobotSettings, Resource.Drawable.ic_left_menu_robot_settings, false);

            // The connection is checked at tap time rather than read from the dimmed look, because
            // the state can change after OnResume set the opacity.
            robotSettingsCell.Click += (sender, e) =>
            {
                if (RobotManager.Instance.Scope.IsConnected)
                {
                    Analytics.TrackEvent("Menu:Robot settings");
                    try
                    {
                        // Open new activity for robot settings
                        Intent robotSettings = new Intent(Context, typeof(RobotSettingsActivity));
                        StartActivityForResult(robotSettings, 0);
                    }
                    catch (Exception ex)
                    {
                        // A failure to start the activity is reported in the background only for
                        // developer accounts. In either case the exception does not leave the
                        // handler.
                        if (SharedDataManager.Instance.Data.IsDeveloper)
                        {
                            Common.Common.PlatformSpecific.Instance.RayGunClientSendInBackground(ex, new List<string>() { "MapFragmentAdapter" });
                        }
                    }
                }
            };

            CreateLine(inflater, menuItems);

            // Learn robot
            View learnCell = CreateCell(inflater, menuItems, Resource.String.LeftMenu_LearnRobot, Resource.Drawable.ic_left_menu_learnrobot, true);

            CreateLine(inflater, menuItems);

            // Holds the nested entries. It is added to menuItems after the header and its line, so
            // it appears directly below them.
            LinearLayout learnRobotContainer = new LinearLayout(Context);
            learnRobotContainer.Orientation = Orientation.Vertical;
            float px = this.Context.Resources.DisplayMetrics.Density;
            LinearLayout.LayoutParams lp = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.WrapContent);
            lp.SetMargins(0, 0, 0, 0);
            learnRobotContainer.LayoutParameters = lp;

            {
                // Getting started
                bool isLANNEREL = string.Equals(GetString(Resource.String.brand), "LANNEREL");

                LinearLayout innerMenuItems = new LinearLayout(Context);
                innerMenuItems.Orientation = Orientation.Vertical;
                LinearLayout.LayoutParams lp2 = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.WrapContent);
                // Indents nested entries by 60 dp, converted to pixels by density: at a density of
                // 2.0 the left margin is 120 px.
                lp2.SetMargins((int)(60f * px), 0, 0, 0);
                innerMenuItems.LayoutParameters = lp2;

                // Both branches build the same two user-guide cells with different suffixes on the
                // label. The first cell opens the link from UserguideURL and the second the link
                // from UserguideURL2.
                if (isLANNEREL)
                {
                    // Uses the string overload because the label is composed at runtime; that
                    // overload leaves the cell background's layout id unchanged.
                    View userguideCella = CreateCell(inflater, innerMenuItems, Common.Common.Language.Get("LeftMenu_UserGuide") + " RX8, RX9", Resource.Drawable.ic_left_menu_userguide, false);

                    userguideCella.Click += (sender, e) =>
                    {
                        Analytics.TrackEvent("Menu:User guide");
                        // Getcountrycode runs at tap time, so the link follows the UI culture
                        // current when the cell is tapped.
                        UiHelper.openPdf(Common.Common.MainmenuHelper.UserguideURL(Getcountrycode(), isLANNEREL));
                    };

                    View userguideCelle = CreateCell(inflater, innerMenuItems, Common.Common.Language.Get("LeftMenu_UserGuide") + " RX9.2", Resource.Drawable.ic_left_menu_userguide, false);

                    userguideCelle.Click += (sender, e) =>
                    {
                        Analytics.TrackEvent("Menu:User guide");
                        UiHelper.openPdf(Common.Common.MainmenuHelper.UserguideURL2(Getcountrycode(), isLANNEREL));
                    };
                }
                else
                {
                    View userguideCella = CreateCell(inflater, innerMenuItems, Common.Common.Language.Get("LeftMenu_UserGuide") + " Pure i8, i9", Resource.Drawable.ic_left_menu_userguide, false);

                    userguideCella.Click += (sender, e) =>
                    {
                        Analytics.TrackEvent("Menu:User guide");
                        UiHelper.openPdf(Common.Common.MainmenuHelper.UserguideURL(Getcountrycode(), isLANNEREL));
                    };

                    View userguideCelle = CreateCell(inflater, innerMenuItems, Common.Common.Language.Get("LeftMenu_UserGuide") + " Pure i9.2", Resource.Drawable.ic_left_menu_userguide, false);

                    userguideCelle.Click += (sender, e) =>
                    {
                        Analytics.TrackEvent("Menu:User guide");
                        UiHelper.openPdf(Common.Common.MainmenuHelper.UserguideURL2(Getcountrycode(), isLANNEREL));
                    };

                }

                CreateLine(inflater, innerMenuItems);

                View starterCell = CreateCell(inflater, innerMenuItems, Resource.String.LeftMenu_GetStarted, Resource.Drawable.ic_left_menu_video, false);
                starterCell.Click += (sender, e) =>
                {
                    Analytics.TrackEvent("Menu:Get started");
                    UiHelper.openVideo(Common.Common.MainmenuHelper.GettingstartingVideoURL(Getcountrycode(), isLANNEREL));
                };

                CreateLine(inflater, innerMenuItems);

                View LeftMenu_Maintenance = CreateCell(inflater, innerMenuItems, Resource.String.LeftMenu_Maintenance, Resource.Drawable.ic_left_menu_video, false);
                LeftMenu_Maintenance.Click += (sender, e) =>
                {
                    Analytics.TrackEvent("Menu:Maintenance");
                    // Open new activity for maintenance
                    Intent myIntent = new Intent(Android.App.Application.Context, typeof(TelsaRio.Droid.Controllers.LeftMenu.VideoviewerActivity));
                    // The static currentPos is set to 0 before the activity starts, so a value
                    // left from an earlier visit is not carried into this one.
                    TelsaRio.Droid.Controllers.LeftMenu.VideoviewerActivity.currentPos = 0;
                    this.StartActivity(myIntent);

                };


                learnRobotContainer.AddView(innerMenuItems);
            }

            // The closing line is added inside the container, so it hides and shows together with
            // the nested entries.
            CreateLine(inflater, learnRobotContainer);
            menuItems.AddView(learnRobotContainer);

            // Groups start collapsed; the header's click handler below switches between Gone and
            // Visible.
            learnRobotContainer.Visibility = ViewStates.Gone;
            learnCell.Click += (sender, e) =>
            {
                // Gone rather than Invisible, so a collapsed group takes no space. The arrow is
                // swapped to point down when open and right when closed.
                if (learnRobotContainer.Visibility == ViewStates.Gone)
                {
                    learnCell.FindViewById<ImageView>(Resource.Id.imgArrow).SetImageResource(Resource.Drawable.ic_arrow_down_black_24dp);
                    learnRobotContainer.Visibility = ViewStates.Visible;
                }
                else
                {
                    learnCell.FindViewById<ImageView>(Resource.Id.imgArrow).SetImageResource(Resource.Drawable.ic_keyboard_arrow_right_black_24dp);
                    learnRobotContainer.Visibility = ViewStates.Gone;
                }
            };

            //Online
            View onlineCell = CreateCell(inflater, menuItems, Resource.String.LeftMenu_online, Resource.Drawable.ic_left_menu_online, true);

            CreateLine(inflater, menuItems);

            LinearLayout onlineContainer = new LinearLayout(Context);
            onlineContainer.Orientation = Orientation.Vertical;
            // The same density-based 60 dp indent as the learn group, computed again for this
            // container.
            float xp = this.Context.Resources.DisplayMetrics.Density;
            LinearLayout.LayoutParams lpp = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.WrapContent);
            lpp.SetMargins(0, 0, 0, 0);
            onlineContainer.LayoutParameters = lpp;

            {
                LinearLayout innerMenuItems = new LinearLayout(Context);
                innerMenuItems.Orientation = Orientation.Vertical;
                LinearLayout.LayoutParams lp2 = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.WrapContent);
                lp2.SetMargins((int)(60f * xp), 0, 0, 0);
                innerMenuItems.LayoutParameters = lp2;

                View FAQCell = CreateCell(inflater, innerMenuItems, Resource.String.LeftMenu_FAQ, Resource.Drawable.ic_left_menu_online, false);
                FAQCell.Click += (sender, e) =>
                {
                    Analytics.TrackEvent("Menu:FAQ");
                    // Unlike in the learn group, the brand check here runs on each tap.
                    bool isLANNEREL = string.Equals(GetString(Resource.String.brand), "LANNEREL");
                    UiHelper.openBrowser(Common.Common.MainmenuHelper.FAQ_URL(Getcountrycode(), isLANNEREL));
                };
                CreateLine(inflater, innerMenuItems);

                View ContactcenterCell = CreateCell(inflater, innerMenuItems, Resource.String.LeftMenu_Contactcenter, Resource.Drawable.ic_left_menu_online, false);
                ContactcenterCell.Click += (sender, e) =>
                {
                    Analytics.TrackEvent("Menu:Contact center");
                    Intent myIntent = new Intent(Android.App.Application.Context, typeof(TelsaRio.Droid.Controllers.LeftMenu.ContactcenterActivity));
                    this.StartActivity(myIntent);
                };

                onlineContainer.AddView(innerMenuItems);

            }

            CreateLine(inflater, onlineContainer);
            menuItems.AddView(onlineContainer);

            onlineContainer.Visibility = ViewStates.Gone;
            onlineCell.Click += (sender, e) =>
            {
                if (onlineContainer.Visibility == ViewStates.Gone)
                {
                    onlineCell.FindViewById<ImageView>(Resource.Id.imgArrow).SetImageResource(Resource.Drawable.ic_arrow_down_black_24dp);
                    onlineContainer.Visibility = ViewStates.Visible;
                }
                else
                {
                    onlineCell.FindViewById<ImageView>(Resource.Id.imgArrow).SetImageResource(Resource.Drawable.ic_keyboard_arrow_right_black_24dp);
                    onlineContainer.Visibility = ViewStates.Gone;
                }
            };

            // Webshop
            var webshopurl = Common.Common.MainmenuHelper.WebshopURL(Getcountrycode(), string.Equals(GetString(Resource.String.brand), "LANNEREL"));
            if (!string.IsNullOrEmpty(webshopurl))
            {
                View webshopCell = CreateCell(inflater, menuItems, Resource.String.WebShop, Resource.Drawable.webshopmenu, false);
                webshopCell.Click += (sender, e) =>
                {
                    Analytics.TrackEvent("Menu:Webshop");
                    UiHelper.openBrowser(webshopurl);
                };
                CreateLine(inflater, menuItems);
            }

            return layout;
        }

        private static void CreateLine(LayoutInflater inflater, LinearLayout menuItems)
        {
            // attachToRoot is true because the divider view is not needed afterwards; Inflate then
            // returns the container, not the line.
            inflater.Inflate(Resource.Layout.DashboardLeftMenuLine, menuItems, true);
        }

        /// <summary>
        /// Builds one menu row from a literal label. Unlike the resource-id overload, it leaves the
        /// background view's id unchanged, and its content descriptions are built from the label
        /// text, as "label_" followed by the text.
        /// </summary>
        private View CreateCell(LayoutInflater inflater, LinearLayout container, string text, int iconId, bool showArrow)
        {
            // The cell is inflated detached and added by AddView at the end, so the method can
            // return the cell itself; inflating with attachToRoot true would return the container
            // instead.
            View cell = inflater.Inflate(Resource.Layout.DashboardLeftMenuCell, container, false);
            RelativeLayout bg = cell.FindViewById<RelativeLayout>(Resource.Id.bgCell);

            TextView label = cell.FindViewById<TextView>(Resource.Id.lbLabel);
            label.SetText(text, TextView.BufferType.Normal);
            label.ContentDescription = "label_" + text;
            label.Typeface = Activity.Assets.GetFontSemiBold();
            label.SetTextColor(Resources.GetColor(Resource.Color.WhiteColor));

            ImageView icon = cell.FindViewById<ImageView>(Resource.Id.imgIcon);
            icon.SetImageResource(iconId);
            icon.ContentDescription = "imgIcon_" + text;
            icon.SetColorFilter(Resources.GetColor(Resource.Color.WhiteColor));

            ImageView arrow = cell.FindViewById<ImageView>(Resource.Id.imgArrow);
            arrow.ContentDescription = "imgArrow_" + text;
            arrow.SetColorFilter(Resources.GetColor(Resource.Color.WhiteColor));

            // Invisible rather than Gone keeps the space the arrow occupies in the row layout.
            if (showArrow == true)
                arrow.Visibility = ViewStates.Visible;
            else
                arrow.Visibility = ViewStates.Invisible;

            container.AddView(cell);
            return cell;
        }

        /// <summary>
        /// Resource-id variant used by most rows. Its descriptions carry the numeric id, so a label
        /// whose id is 2131 gets "label_2131".
        /// </summary>
        private View CreateCell(LayoutInflater inflater, LinearLayout container, int textId, int iconId, bool showArrow)
        {
            View cell = inflater.Inflate(Resource.Layout.DashboardLeftMenuCell, container, false);
            RelativeLayout bg = cell.FindViewById<RelativeLayout>(Resource.Id.bgCell);
            // Gives the row's background the string resource id as its view id, so two cells made
            // here from the same text would share an id.
            bg.Id = textId;

            TextView label = cell.FindViewById<TextView>(Resource.Id.lbLabel);
            label.SetText(textId);
            label.ContentDescription = "label_" + textId.ToString();
            label.Typeface = Activity.Assets.GetFontSemiBold();
            label.SetTextColor(Resources.GetColor(Resource.Color.WhiteColor));

            ImageView icon = cell.FindViewById<ImageView>(Resource.Id.imgIcon);
            icon.SetImageResource(iconId);
            icon.ContentDescription = "imgIcon_" + textId.ToString();
            icon.SetColorFilter(Resources.GetColor(Resource.Color.WhiteColor));

            ImageView arrow = cell.FindViewById<ImageView>(Resource.Id.imgArrow);
            arrow.ContentDescription = "imgArrow_" + textId.ToString();
            arrow.SetColorFilter(Resources.GetColor(Resource.Color.WhiteColor));

            if (showArrow == true)
                arrow.Visibility = ViewStates.Visible;
            else
                arrow.Visibility = ViewStates.Invisible;

            container.AddView(cell);
            return cell;
        }

        /// <summary>
        /// These are kept as fields so the OnResume subscription can dim the cells after
        /// OnCreateView created them; MessageMapCell is assigned only for developer accounts.
        /// </summary>
        private View robotSettingsCell;
        private View interactiveMapCell;
        private View MessageMapCell;

        /// <summary>
        /// Holds the subscriptions from OnResume until OnPause, which disposes them and empties the
        /// list.
        /// </summary>
        private List<IDisposable> bindings = new List<IDisposable>();
    }
}
