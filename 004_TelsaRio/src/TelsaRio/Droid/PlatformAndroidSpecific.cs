/*
 * Supplies the Android side of the shared platform interface: device, app and locale facts;
 * key/value storage in a private shared-preferences file; date and time formatting; toasts; and
 * crash reporting. The Raygun members tie several pieces together. The constructor hooks
 * process-wide unhandled exceptions to a per-instance Raygun client. Both background-send
 * overloads and the crash handler pass their tags through AddInfoTags, which appends device, app
 * version, robot, cloud host, user email and developer flag. AddInfoTags reads from the robot and
 * shared-data singletons at the moment of the call.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Text.Format;
using Android.Widget;
using Mindscape.Raygun4Net;
using Bratazo.Common.Api;
using TelsaRio.Common.Common;
using TelsaRio.Common.Functionallity;
using TelsaRio.Common.Services;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;

namespace TelsaRio.Droid
{
    public class PlatformAndroidSpecific : IPlatformSpecific
    {
        public DevicePlatform Platform
        {
            get
            {
                return DevicePlatform.Android;
            }
        }

        public string AppVersion
        {
            get
            {
                // Reads the version name from the installed package info. A " CE" suffix is added
                // when the Chinese cloud is the default, for example "2.1.0" becomes "2.1.0 CE".
                string version = Android.App.Application.Context.ApplicationContext.PackageManager.GetPackageInfo(Android.App.Application.Context.ApplicationContext.PackageName, 0).VersionName;

                if (CloudConnection.IsChineseCloudDefault)
                {
                    version += " CE";
                }

                return version;
            }
        }

        public string Language
        {
            get
            {
                if (Thread.CurrentThread.CurrentCulture.TwoLetterISOLanguageName.Equals(("lv")))
                {
                    return "id";
                }

                // The four simplified-Chinese culture names map to "zh" unless the app's language
                // table flags traditional script, in which case they map to "zh-TW". Any other
                // culture falls through to its two-letter code, for example "de-DE" gives "de".
                switch (Thread.CurrentThread.CurrentCulture.Name)
				{
					case "zh-CN":
					case "zh-SG":
					case "zh-HK":
					case "zh-MO":
						if (TelsaRio.Common.Common.Language.Get("Language_Flag") == "Trad")
						{
							return "zh-TW";
						}
						else
						{
							return "zh";
						}
						case "zh-TW":
							return "zh-TW";
				}

                return Thread.CurrentThread.CurrentCulture.TwoLetterISOLanguageName;
            }
        }

        public string Region
        {
            get
            {
                try
                {
                    // Takes the two characters after "xx-": "en-US" gives "US". A neutral name
                    // such as "en" is too short, so Substring throws, the error is swallowed, and
                    // the property returns "".
                    return Thread.CurrentThread.CurrentCulture.Name.Substring(3, 2);
                }
                catch (Exception)
                { }
                return "";
            }
        }

        public string TimeZone
        {
            get
            {
                return Java.Util.TimeZone.Default.ID;
            }
        }

        public string DeviceName
        {
            get
            {
                return Android.OS.Build.Model;
            }
        }

        #region Laguages
        ILanguageDelegate languageDelegate;
        public ILanguageDelegate LanguageDelegate
        {
            get
            {
                // The delegate is created on first access and the same instance is returned
                // afterwards.
                if (languageDelegate == null)
                {
                    languageDelegate = new AndroidLanguage();
                }

                return languageDelegate;
            }
        }
        #endregion

        #region RayGun
        /// <summary>
        /// This client receives crash reports from the unhandled-exception handler. The
        /// background-send methods use RaygunClient.Current instead.
        /// </summary>
        RaygunClient rayGunClient = new RaygunClient("YOUR_RAYGUN_API_KEY");

        public string RayGunClientUser
        {
            get
            {
                return rayGunClient.User;
            }
            set
            {
                rayGunClient.User = value;
            }
        }

        public string RayGunClientApplicationVersion
        {
            get
            {
                return rayGunClient.ApplicationVersion;
            }
            set
            {
                rayGunClient.ApplicationVersion = value;
            }
        }

        public PlatformAndroidSpecific()
        {
            // Each instance created adds its own handler, so every instance would report the same
            // crash.
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
        }

        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // The "as" cast yields null when the thrown object is not an Exception.
            rayGunClient.Send(e.ExceptionObject as Exception, AddInfoTags(new List<string> { "Unhandled exception", "Application crash" }));
        }
        #endregion

        public bool IsMetric
        {
            get
            {

                return System.Globalization.RegionInfo.CurrentRegion.IsMetric;
            }
        }


        #region Storage
        /// <summary>
        /// All four storage methods share the "threedvision" preferences file. A missing key reads
        /// as null for strings and 0 for ints.
        /// </summary>
        public string StorageStringForKey(string key)
        {
            return TelsaRioApplication.Instance.GetSharedPreferences("threedvision", FileCreationMode.Private).GetString(key, null);
        }

        public void StorageSetString(string value, string key)
        {
            var editor = TelsaRioApplication.Instance.GetSharedPreferences("threedvision", FileCreationMode.Private).Edit();
            editor.PutString(key, value);
            // Commit writes the change to disk synchronously before returning.
            editor.Commit();
        }

        public int StorageIntForKey(string key)
        {
            return TelsaRioApplication.Instance.GetSharedPreferences("threedvision", FileCreationMode.Private).GetInt(key, 0);
        }

        public void StorageSetInt(int value, string key)
        {
            var editor = TelsaRioApplication.Instance.GetSharedPreferences("threedvision", FileCreationMode.Private).Edit();
            editor.PutInt(key, value);
            editor.Commit();
        }
        #endregion

        public void RayGunClientSendInBackground(Exception e, string s)
        {
            List<string> tags = new List<string>() {
                "RayGun called from " + ConsoleEx.GetCallingClassMethod(),
                s
            };

            RaygunClient.Current.SendInBackground(e, AddInfoTags(tags));
        }

        /// <summary>
        /// Adds to the caller's list in place and returns the same list.
        /// </summary>
        public List<string> AddInfoTags(List<string> tags)
        {
            tags.Add($"Android Device: {DeviceName}");
            tags.Add($"App: {AppVersion}");

            // A robot tag is added only when a robot scope exists with non-null firmware text. The
            // firmware text is left off when it equals "Unavailable", giving for example "Robot:
            // Name, Id".
            if (RobotManager.Instance.Scope?.FirmwareVersionText != null)
            {
                string robot = $"Robot: {RobotManager.Instance.Scope.RobotName}, {RobotManager.Instance.Scope.RobotId}";
                if (RobotManager.Instance.Scope.FirmwareVersionText != "Unavailable")
                {
                    robot += $", {RobotManager.Instance.Scope.FirmwareVersionText}";
                }
                tags.Add($"{robot}");
            }

            // The cloud tag always names the current host and gets the user's email appended when
            // one is set.
            string cloud = $"Cloud: {CloudConnection.CurrentHost.Host}";

            if (SharedDataManager.Instance.Data?.Email != null)
            {
                cloud += $", {SharedDataManager.Instance.Data.Email}";
            }

            tags.Add($"{cloud}");

            if (SharedDataManager.Instance.Data.IsDeveloper)
            {
                tags.Add($"Developer");
            }

            return tags;
        }

        public void RayGunClientSendInBackground(Exception e, List<string> tags)
        {
            try
            {
                // The caller's list also gains this tag, and the whole send is wrapped so that a
                // reporting failure is only written to the console.
                tags.Add("RayGun called from " + ConsoleEx.GetCallingClassMethod());

                RaygunClient.Current.SendInBackground(e, AddInfoTags(tags));
            }
            catch (Exception raygunError)
            {
                System.Console.WriteLine(raygunError);
            }
        }

        #region Userinterface
        public string DateToString(DateTime dateTime)
        {
            // Uses the current culture's short date pattern.
            string defaultShort = CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern;

            return dateTime.ToString(defaultShort);
        }

        public string TimeToString(DateTime dateTime)
        {
            // Follows the device's 24-hour setting: 14:05 is shown as "14:05", otherwise as "02:05
            // PM" with the culture's AM/PM designator.
            if (DateFormat.Is24HourFormat(Android.App.Application.Context))
            {
                return dateTime.ToString("HH:mm", CultureInfo.CurrentCulture);
            }
            else
            {
                return dateTime.ToString("hh:mm tt", CultureInfo.CurrentCulture);
            }
        }

        // We don't need this, yet
        public string DurationToString(TimeSpan duration)
        {
            throw new NotImplementedException();
        }

        public void Popup(string title, string text)
        {
            try
            {
                Toast.MakeText(Android.App.Application.Context, title + "\n" + text, ToastLength.Long).Show();
                Toast.MakeText(Android.App.Application.Context, title + "\n" + text, ToastLength.Long).Show();
                Toast.MakeText(Android.App.Application.Context, title + "\n" + text, ToastLength.Long).Show();
            }
            catch (Exception)
            {

            }
        }
        #endregion
        


        public string DeviceModel => Android.OS.Build.Model;
        /// <summary>
        /// Joins the SDK level and release name with a space, for example "28 9".
        /// </summary>
        public string SystemVersion => Android.OS.Build.VERSION.Sdk + " " + Android.OS.Build.VERSION.Release;


    }
}
