/*
 * Static helpers that Android screens use to join Wi-Fi, check connectivity, open external viewers
 * and build dialogs. The Wi-Fi helpers quote the SSID and register or update a WifiConfiguration
 * through WifiManager. ConnectToWifi and WaitForWifiConnect then poll WaitForConnectionCompleted
 * until the supplicant reports completion or the timeout passes. The dialog helpers return nothing
 * directly: they write the user's choice into the public static fields and then invoke the
 * caller's callback, so callbacks read those fields and a later dialog overwrites them.
 * ConfigureGUI recursively swaps typefaces on the inflated dialog layouts.
 */
using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Net.Wifi;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Widget;
using Android.Util;
using TelsaRio.Common.Common;
using TelsaRio.Common.Functionallity;
using TelsaRio.Common.Services;
using Boolean = System.Boolean;
using Console = System.Console;
using Exception = System.Exception;
using String = System.String;
using Java.Lang;
using TelsaRio.Common.Services.Delta;
using TelsaRio.Common.Services.Delta.Messages;
using TelsaRio.Common.InteractiveMaps;
using Bratazo.Common.InteractiveMaps;
using Debug = Android.Util.Log;
using Float = Java.Lang.Float;
using Task = System.Threading.Tasks.Task;

namespace TelsaRio.Droid
{
    public static class UiHelper
    {
        /// <summary>
        /// Upper bound for the polling loop in WaitForConnectionCompleted.
        /// </summary>
        private const int ConnectToWifiTimeoutInSeconds = 30;
        /// <summary>
        /// Last toast shown by NotImplemented, kept so a repeat call can cancel it before showing a
        /// new one.
        /// </summary>
        static Toast mToast;
        /// <summary>
        /// Text from InputDialog: set to the default when the dialog opens and to the edited text
        /// when either button is pressed, before that button's callback runs.
        /// </summary>
        public static String inputtext;
        /// <summary>
        /// Displayed label of the row picked in AddZon, ChoiceCleaningMode or ChoiceMap.
        /// </summary>
        public static string zoneName;
        /// <summary>
        /// RoomCategory name picked in AddZon; reset to empty whenever AddZon, ChoiceCleaningMode
        /// or ChoiceMap opens, so it stays empty after the other two pickers.
        /// </summary>
        public static string zoneCategoryKey;
        /// <summary>
        /// Set to true when a row is picked in AddZon or ChoiceMap; nothing in this class sets it
        /// back to false.
        /// </summary>
        public static bool goZone;

        /// <summary>
        /// Row index picked in ChoiceCleaningMode or ChoiceMap; its meaning depends on which list
        /// was shown.
        /// </summary>
        public static int pos;


        /// MANAGE WIFI 

        //pass wifi SSID
        public static async Task<Boolean> ConnectToWifi(this Activity _this, string targetWifiSSID)
        {
            // Returns true only after the device reports a completed connection to the SSID; any
            // exception is logged and yields false.
            try
            {
                // android expects the ssid wrapped in inverted commas
                string targetSSID = "\"" + targetWifiSSID + "\"";

                WifiConfiguration wifiConfiguration = new WifiConfiguration();
                wifiConfiguration.Ssid = targetSSID;

                 
                // Priority 40 with no key management describes an open network, so this path only
                // handles networks without a password.
                wifiConfiguration.Priority = 40;
                wifiConfiguration.AllowedKeyManagement.Set((int)KeyManagementType.None);

                // add and enable wifi configuration
                WifiManager wifiManager = (WifiManager)_this.GetSystemService(Context.WifiService);
                // The returned network id is ignored; the configured list is searched by quoted
                // SSID instead, which also finds an entry saved earlier with the same SSID.
                wifiManager.AddNetwork(wifiConfiguration);
                var wifiConfigurations = wifiManager.ConfiguredNetworks;

                Boolean ssidFound = false;

                foreach (WifiConfiguration config in wifiConfigurations)
                {
                    // The first match wins; disconnecting first and enabling with disableOthers
                    // set to true makes the device switch rather than stay on the current network.
                    if (config.Ssid != null && config.Ssid == targetSSID)
                    {
                        wifiManager.Disconnect();
                        wifiManager.EnableNetwork(config.NetworkId, true);
                        wifiManager.Reconnect();

                        ssidFound = true;
                        break;
                    }
                }
                // No saved entry carries this SSID, so there is nothing to enable.
                if (!ssidFound)
                {
                    return false;
                }

                // The quoted form is passed on because WifiInfo reports SSIDs in quotes too.
                return await WaitForConnectionCompleted(targetSSID, wifiManager);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                return false;
            }
        }

        /// <summary>
        /// Open-network variant: the empty password selects no key management.
        /// </summary>
        public static void TryConnectToWifi(this Activity _this, string targetWifiSSID)
        {
            TryConnectToWifi(_this, targetWifiSSID, "");
        }


        public static void TryConnectToWifi(this Activity _this, string targetWifiSSID, string password)
        {
            // Starts a connection attempt and returns without waiting for it to finish; failures
            // are only logged.
            try
            {
                string targetSSID = "\"" + targetWifiSSID + "\"";

                WifiConfiguration wifiConfiguration = new WifiConfiguration();
                wifiConfiguration.Ssid = targetSSID;
                // A non-empty password is sent as a quoted WPA pre-shared key, so secret becomes
                // "secret"; a null password throws here and is caught below.
                if (password.Length > 0)
                {
                    wifiConfiguration.AllowedKeyManagement.Set((int)KeyManagementType.WpaPsk);
                    wifiConfiguration.PreSharedKey = String.Format("\"{0}\"", password);
                }
                else
                {
                    wifiConfiguration.AllowedKeyManagement.Set((int)KeyManagementType.None);
                }
                wifiConfiguration.Priority = 40;

                WifiManager wifiManager = (WifiManager)_this.GetSystemService(Context.WifiService);
                wifiManager.UpdateNetwork(wifiConfiguration);
                wifiManager.SaveConfiguration();

                // When the device is already on the target SSID with a valid network id, nothing
                // more is done.
                if (wifiManager.ConnectionInfo.SSID == targetSSID)
                {
                    if (wifiManager.ConnectionInfo.NetworkId > -1)
                    {
                        return;
                    }
                }

                // -1 means the configuration was not added; the else branch then looks for an
                // existing saved entry with the same quoted SSID.
                int networkId = wifiManager.AddNetwork(wifiConfiguration);

                if (networkId != -1)
                {
                    wifiManager.Disconnect();
                    // disableOthers is false here, so other saved networks stay enabled, unlike in
                    // the fallback branch below.
                    wifiManager.EnableNetwork(networkId, false);
                    wifiManager.Reconnect();
                    return;
                }
                else
                {
                    var wifiConfigurations = wifiManager.ConfiguredNetworks;

                    foreach (WifiConfiguration config in wifiConfigurations)
                    {
                        Console.WriteLine("Wifi:" + config.Ssid);
                        if (config.Ssid != null && config.Ssid == targetSSID)
                        {
                            wifiManager.Disconnect();
                            wifiManager.EnableNetwork(config.NetworkId, true);
                            wifiManager.Reconnect();
                            break;
                        }
                    }
                }
                // Reached only after the fallback branch, because the successful AddNetwork branch
                // and the already-connected check both return earlier.
                wifiManager.CreateWifiLock(Android.Net.WifiMode.Full, "myLockId");
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }

        //pass wifi SSID
        public static async Task<Boolean> WaitForWifiConnect(this Activity _this, string targetWifiSSID)
        {
            // Only waits: it returns true once the device reaches the SSID within the timeout, and
            // false on timeout or exception.
            try
            {
                // android expects the ssid wrapped in inverted commas
                string targetSSID = "\"" + targetWifiSSID + "\"";

                WifiConfiguration wifiConfiguration = new WifiConfiguration();
                wifiConfiguration.Ssid = targetSSID;
                wifiConfiguration.Priority = 40;
                wifiConfiguration.AllowedKeyManagement.Set((int)KeyManagementType.None);

                WifiManager wifiManager = (WifiManager)_this.GetSystemService(Context.WifiService);

                return await WaitForConnectionCompleted(targetSSID, wifiManager);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                return false;
            }
        }

        /// <summary>
        /// Returns the SSID in its quoted form, as WifiInfo reports it, or "" when the network id
        /// is -1 (no network).
        /// </summary>
        public static String getCurrentSsid(this Activity _this)
        {

            // Requires a context that can provide the Wi-Fi system service.
            WifiManager wifimanager = (WifiManager)_this.GetSystemService(Context.WifiService);
                  
            var _wifiInfo = wifimanager.ConnectionInfo;
            // A network id of -1 means no network is connected, and "" is returned instead of
            // whatever SSID text WifiInfo holds.
            if (_wifiInfo.NetworkId>-1)
            {
                return _wifiInfo.SSID;
            }
            else return "";

        }

        private static async Task<Boolean> WaitForConnectionCompleted(string targetWifiSSID, WifiManager wifiManager)
        {
            // The timeout is measured from this call, so the full 30 seconds start after the
            // connect request was issued.
            var started = DateTime.Now;

            while (true)
            {
                if (DateTime.Now - started > TimeSpan.FromSeconds(ConnectToWifiTimeoutInSeconds))
                {
                    Console.WriteLine("WaitForConnectionCompleted timeout");
                    return false;
                }

                // A null ConnectionInfo ends the wait at once with false rather than retrying.
                if (wifiManager.ConnectionInfo == null)
                {
                    Console.WriteLine("WaitForConnectionCompleted ConnectionInfo is null");
                    return false;
                }

                // Both conditions are required, so a matching SSID whose supplicant state has not
                // yet reached Completed keeps the loop polling.
                if (wifiManager.ConnectionInfo.SSID == targetWifiSSID &&
                    wifiManager.ConnectionInfo.SupplicantState == SupplicantState.Completed)
                {
                    Console.WriteLine("WaitForConnectionCompleted great success");
                    return true;
                }

                // Polls about every 100 ms, roughly 300 checks within the 30 second limit;
                // awaiting the delay frees the calling thread between checks.
                await Task.Delay(100);
            }
        }




        /// <summary>
        /// Blocks the calling thread for up to the 5 second request timeout while it fetches a page
        /// from the cloud host.
        /// </summary>
        public static bool CheckInternetConnection()
        {

            string CheckUrl = "https://" + CloudConnection.BaseUrlHost + @"/admin";

            try
            {
                HttpWebRequest iNetRequest = (HttpWebRequest)HttpWebRequest.Create(CheckUrl);

                iNetRequest.Timeout = 5000; //time in milliseconds
                // Redirects are not followed, so a redirect reply is read itself rather than the
                // page it points to.
                iNetRequest.AllowAutoRedirect = false;

                using (WebResponse iNetResponse = iNetRequest.GetResponse())
                {
                    using (TextReader sr = new StreamReader(iNetResponse.GetResponseStream()))
                    {
                        var text = sr.ReadToEnd();
                        iNetResponse.Close();
                        // Any non-empty body counts as online; an empty body, an error status that
                        // makes GetResponse throw, or a network failure gives false.
                        if (text.Length == 0) return false;
                        else
                            return true;
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                return false;
            }



        }

        public static void openPdf(string url)
        {

            // Opening from the application context requires NewTask, and GrantReadUriPermission
            // lets the viewer read content URIs.
            var uri = Android.Net.Uri.Parse(url);
            var Intent = new Intent(Android.Content.Intent.ActionView);

            Intent.SetDataAndType(uri, "application/pdf");

            Intent.SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearWhenTaskReset | ActivityFlags.NoHistory | ActivityFlags.GrantReadUriPermission);

            try
            {
                Android.App.Application.Context.StartActivity(Intent);
            }
            catch (Exception ex) // no pdf reader
            {
                try
                {
                    // SetType clears the data and SetData clears the type, so this retry launches
                    // with only the URI and lets the system pick any handler.
                    Intent.SetType("application/pdf");
                    Intent.SetData(uri);

                    Android.App.Application.Context.StartActivity(Intent);
                }
                catch (Exception e)
                {
                    // Both attempts failed, so a long toast is shown instead.
                    Toast.MakeText(Android.App.Application.Context, Resource.String.PdfViewerFailed, ToastLength.Long).Show();
                }
            }

        }
        public static void openVideo(string url)
        {
            // Lets the system pick a handler for the URI; if none can be started, a toast is
            // shown.
            var uri = Android.Net.Uri.Parse(url);

            var Intent = new Intent(Android.Content.Intent.ActionView, uri);

            Intent.SetFlags(ActivityFlags.NewTask);

            try
            {
                Android.App.Application.Context.StartActivity(Intent);
            }
            catch (Exception ex)
            {
                Toast.MakeText(Android.App.Application.Context, Resource.String.VideoViewerFailed, ToastLength.Long).Show();

            }

        }

        public static void openBrowser(string url)
        {
            var uri = Android.Net.Uri.Parse(url);

            var Intent = new Intent(Android.Content.Intent.ActionView, uri);

            Intent.SetFlags(ActivityFlags.NewTask);

            try
            {
                Android.App.Application.Context.StartActivity(Intent);
            }
            catch (Exception ex)
            {

                // The failing URL is added to the message so the user can see what could not be
                // opened.
                Toast.MakeText(Android.App.Application.Context, Android.App.Application.Context.GetString(Resource.String.BrowserFailed) + " " + url, ToastLength.Short).Show();

            }

        }

        public static void NotImplemented()
        {
            // Nothing is shown until the Application constructor has set Instance.
            var c = TelsaRioApplication.Instance;
            if (c != null)
            {

                var text = "This feature has been disabled for field test";
                // Cancelling the previous toast keeps repeated calls from queuing one long toast
                // after another.
                if (mToast != null)
                {
                    mToast.Cancel();

                }
                mToast = Toast.MakeText(c, text, ToastLength.Long);
                mToast.Show();
            }
        }

        public static void PresentYesOrNo(this Android.Content.Context context, string title, string message, Action onNo, Action onYes)
        {

            // The dialog is not cancelable, so it closes only through Yes or No; either callback
            // may be null.
            var builder = new AlertDialog.Builder(context);
            builder.SetTitle(title)
                .SetMessage(message)
                .SetPositiveButton(Resource.String.Yes, (sender, e) =>
                {
                    // The builder is disposed before the callback runs, so callbacks must not use
                    // it.
                    builder.Dispose();
                    if (onYes != null) onYes();
                })
                .SetNegativeButton(Resource.String.No, (sender, e) =>
                {
                    builder.Dispose();
                    if (onNo != null) onNo();
                })
                .SetCancelable(false)
                .Show();
        }

        public static void InputDialog(this Android.Content.Context context, Action onLeft, Action onRight, string headline, string defaultText, string leftButtontext, string rightButtontext)
        {



            try
            {

                // inputtext starts at the default, or empty for null, so it holds a value even
                // before a button is pressed.
                if (defaultText == null) inputtext = "";
                else inputtext = defaultText;
                LayoutInflater li = LayoutInflater.From(context);
                var view = li.Inflate(Resource.Layout.GenericInputDialog, null);
                // Applies the app fonts to the inflated layout before the texts are set.
                ConfigureGUI(view.Context, view.FindViewById<LinearLayout>(Resource.Id.main_panel));
                view.FindViewById<TextView>(Resource.Id.headline_text).Text = headline;
                var editText = view.FindViewById<EditText>(Resource.Id.input);
                editText.Text = defaultText;
                var alertbuilder = new AlertDialog.Builder(context);
                alertbuilder.SetView(view);
                alertbuilder
                    .SetCancelable(false)


                    .SetPositiveButton(rightButtontext, (b, c) =>
                    {

                        // Read back from the view at click time, so inputtext holds exactly what
                        // was typed when the button was pressed.
                        inputtext = view.FindViewById<EditText>(Resource.Id.input).Text;
                        alertbuilder.Dispose();
                        if (onRight != null) onRight();
                    })
                    .SetNegativeButton(leftButtontext, (b, c) =>

                    {

                        inputtext = view.FindViewById<EditText>(Resource.Id.input).Text;
                        alertbuilder.Dispose();
                        if (onLeft != null) onLeft();
                    });

                var dialog = alertbuilder.Create();
                dialog.Show();
                // GetButton returns a button only after Show; the right (positive) button starts
                // disabled for an empty default and follows the field from then on.
                dialog.GetButton((int)DialogButtonType.Positive).Enabled = editText.Length() > 0;
                editText.AfterTextChanged += (sender, e) => { dialog.GetButton((int)DialogButtonType.Positive).Enabled = editText.Length() > 0; };




            }
            catch (Exception)
            {

            }
        }

        public static void AddZon(this Android.Content.Context context, Action onLeft, Action onRight, string leftButtontext, string rightButtontext)
        {


            // Any exception in this block is swallowed silently, and the caller gets no callback.
            try
            {

                AlertDialog dialog = null;
                zoneCategoryKey = "";
                LayoutInflater li = LayoutInflater.From(context);
                var view = li.Inflate(Resource.Layout.GenericListViewInputDialog, null);
                ConfigureGUI(view.Context, view.FindViewById<LinearLayout>(Resource.Id.main_panel));
                var alertbuilder = new AlertDialog.Builder(context);
                var MainList = view.FindViewById<ListView>(Resource.Id.mainList);

                // Rows follow the enum order, so a clicked position is the same index in values.
                var values = System.Enum.GetValues(typeof(RoomCategory));
                List<String> valueStrings = new List<String>();
                foreach (var roomCat in values)
                {
                    // Label keys are Zones_RoomList_ followed by the enum name.
                    valueStrings.Add(TelsaRio.Common.Common.Language.Get("Zones_RoomList_" + roomCat));
                    
                }



                MainList.Adapter = new ArrayAdapter(context, Android.Resource.Layout.SimpleListItem1, valueStrings);
                // Picking a row sets goZone, the shown label and the enum name, calls onRight,
                // then closes the dialog.
                MainList.ItemClick += (sender, e) =>
                {
                    goZone = true;
                    zoneName = Convert.ToString(MainList.GetItemAtPosition(e.Position));
                    zoneCategoryKey = values.GetValue(e.Position).ToString();

                    if (onRight != null) onRight();

                    // dialog is assigned by Show below before any click can arrive, so it is not
                    // null here.
                    dialog.Dismiss();

                    alertbuilder.Dispose();

                };

                alertbuilder.SetView(view);

                alertbuilder
                    .SetCancelable(false)
                    .SetNegativeButton(leftButtontext, (b, c) =>

                    {

                        alertbuilder.Dispose();
                        if (onLeft != null) onLeft();
                    });

                dialog = alertbuilder.Show();




            }
            catch (Exception)
            {

            }
        }

        public static void ChoiceCleaningMode(this Android.Content.Context context, Action onLeft, Action onRight, string leftButtontext, string rightButtontext)
        {


            try
            {

                AlertDialog dialog = null;
                // zoneCategoryKey is cleared here as well, and goZone is left unchanged; the
                // choice comes back as zoneName and pos.
                zoneCategoryKey = "";
                LayoutInflater li = LayoutInflater.From(context);
                var view = li.Inflate(Resource.Layout.GenericListViewInputDialog, null);
                view.FindViewById<TextView>(Resource.Id.headline_text).Text = "Choice cleaning mode";
                ConfigureGUI(view.Context, view.FindViewById<LinearLayout>(Resource.Id.main_panel));
                var guimaps = InteractiveMapsHandler.CurrentInstance().GuiMaps;
                var alertbuilder = new AlertDialog.Builder(context);
                var MainList = view.FindViewById<ListView>(Resource.Id.mainList);

                List<String> valueStrings = new List<string>();
                // Robots that report power levels get three localized rows, so pos 0 is low, 1
                // medium and 2 high; otherwise two rows give pos 0 eco on and 1 eco off.
                if (RobotManager.Instance.Scope.Data.Capabilities?.PowerLevels != null)
                {
                    valueStrings.Add(TelsaRio.Common.Common.Language.Get("PowerLevel_Value_Low"));
                    valueStrings.Add(TelsaRio.Common.Common.Language.Get("PowerLevel_Value_Medium"));
                    valueStrings.Add(TelsaRio.Common.Common.Language.Get("PowerLevel_Value_High"));
                }
                else
                {
                    valueStrings.Add("Eco on");
                    valueStrings.Add("Eco off");
                }


                MainList.Adapter = new ArrayAdapter(context, Resource.Layout.GuiListRowText, valueStrings);
                MainList.ItemClick += (sender, e) =>
                {

                    zoneName = Convert.ToString(MainList.GetItemAtPosition(e.Position));
                    // pos is written before onRight so the callback can read it.
                    pos = e.Position;
                    if (onRight != null) onRight();

                    // Same ordering as AddZon: the callback runs before the dialog closes.
                    dialog.Dismiss();

                    alertbuilder.Dispose();

                };

                alertbuilder.SetView(view);

                alertbuilder
                    .SetCancelable(false)
                    .SetNegativeButton(leftButtontext, (b, c) =>

                    {

                        alertbuilder.Dispose();
                        if (onLeft != null) onLeft();
                    });

                dialog = alertbuilder.Show();




            }
            catch (Exception)
            {

            }
        }

        public static void ChoiceMap(this Android.Content.Context context, Action onLeft, Action onRight, string leftButtontext, string rightButtontext)
        {


            try
            {

                AlertDialog dialog = null;
                zoneCategoryKey = "";
                LayoutInflater li = LayoutInflater.From(context);
                var view = li.Inflate(Resource.Layout.GenericListViewInputDialog, null);
                view.FindViewById<TextView>(Resource.Id.headline_text).Text = TelsaRio.Common.Common.Language.Get("Schedule_ChooseMap_Title");
                ConfigureGUI(view.Context, view.FindViewById<LinearLayout>(Resource.Id.main_panel));

                // The list at open time defines the rows, so pos indexes GuiMaps as it was then; a
                // null list throws in the loop, the exception is swallowed, and no dialog opens.
                List<GuiMap> guimaps = InteractiveMapsHandler.CurrentInstance().GuiMaps;
                var alertbuilder = new AlertDialog.Builder(context);
                var MainList = view.FindViewById<ListView>(Resource.Id.mainList);

                List<String> valueStrings = new List<String>();
                foreach (GuiMap map in guimaps)
                {
                    valueStrings.Add(map.DisplayName);

                }



                MainList.Adapter = new ArrayAdapter(context, Resource.Layout.GuiListRowText, valueStrings);
                MainList.ItemClick += (sender, e) =>
                {
                    // goZone and zoneName are set together with pos, so callers can tell a map was
                    // picked.
                    goZone = true;
                    zoneName = Convert.ToString(MainList.GetItemAtPosition(e.Position));

                    pos = e.Position;
                    if (onRight != null) onRight();

                    dialog.Dismiss();

                    alertbuilder.Dispose();

                };

                alertbuilder.SetView(view);

                alertbuilder
                    .SetCancelable(false)
                    .SetNegativeButton(leftButtontext, (b, c) =>

                    {

                        alertbuilder.Dispose();
                        if (onLeft != null) onLeft();
                    });

                // dialog is captured by the click handler above, which needs it to close the
                // picker.
                dialog = alertbuilder.Show();




            }
            catch (Exception)
            {

            }
        }


        public static void PresentCustomButton(this Android.Content.Context context, string title, string message, string leftbutton, string rightbutton, Action onLeft, Action onRight)
        {


            // Same as PresentYesOrNo but with caller labels: the left label becomes the negative
            // button and the right label the positive one.
            var builder = new AlertDialog.Builder(context);



            builder.SetTitle(title)
                .SetMessage(message)
                 .SetPositiveButton(rightbutton, (sender, e) =>
                 {
                     builder.Dispose();
                     if (onRight != null) onRight();
                 })
                 .SetNegativeButton(leftbutton, (sender, e) =>
                 {
                     builder.Dispose();
                     if (onLeft != null) onLeft();
                 })
                 .SetCancelable(false)
                 .Show();


        }



        public static bool IsActive(this Android.Support.V4.App.Fragment fragment)
        {
            // True only while the fragment is added, not detached or being removed, and has both a
            // view and a host activity, so a view-touching callback can check it first.
            return fragment.IsAdded && !fragment.IsDetached && !fragment.IsRemoving && fragment.View != null && fragment.Activity != null;
        }

        public static void ConfigureGUI(this Android.Content.Context context, ViewGroup root)
        {

            // A null root is logged and ignored, which also covers layouts without a main_panel.
            if (root == null) { Console.WriteLine("root is null"); return; }
            for (var i = 0; i < root.ChildCount; i++)
            {
                var child = root.GetChildAt(i);
                // Containers recurse depth-first and are not restyled themselves.
                if (child is ViewGroup)
                {
                    ConfigureGUI(context, (ViewGroup)child);
                    continue;
                }
                // RadioButton is checked before TextView because it is also a Button and a
                // TextView, and would otherwise get semibold.
                if (child is RadioButton)
                {
                    ((RadioButton)child).Typeface = FontHelper.GetFontRegular(context.Assets);
                    continue;
                }
                if (child is TextView)
                {
                    var tv = (TextView)child;

                    // CheckBox is a Button subclass, so it is excluded here and falls through to
                    // the italic or regular rule; plain buttons and bold text get semibold.
                    if (tv.Typeface?.IsBold == true || (child is Button && !(child is CheckBox)))
                    {
                        tv.Typeface = FontHelper.GetFontSemiBold(context.Assets);
                        continue;
                    }
                    // Italic text is mapped to the light font, so italics are replaced by a
                    // lighter weight rather than kept.
                    if (tv.Typeface?.IsItalic == true)
                    {
                        tv.Typeface = FontHelper.GetFontLight(context.Assets);
                        continue;
                    }
                    tv.Typeface = FontHelper.GetFontRegular(context.Assets);
                    continue;
                }
            }
        }




    }
}
