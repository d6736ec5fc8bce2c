// Stand-in of Android.Content (with .PM and .Res): only the members the app calls. Contexts start
// activities on the stand-in's activity stack, resources come from the app's embedded values, and
// shared preferences are kept as one JSON file per name in the phone's data folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using Android.App;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using StandIn;

namespace Android.Content
{
    public class Context : Java.Lang.Object
    {
        public const string ConnectivityService = "connectivity";
        public const string InputMethodService = "input_method";
        public const string NotificationService = "notification";
        public const string WifiService = "wifi";

        private static readonly Dictionary<string, Java.Lang.Object> services = new Dictionary<string, Java.Lang.Object>();

        public virtual Context ApplicationContext => Phone.Application;
        public ApplicationInfo ApplicationInfo => new ApplicationInfo();
        public AssetManager Assets { get; } = new AssetManager();
        public PackageManager PackageManager { get; } = new PackageManager();
        public string PackageName => AppResources.PackageName;
        public virtual Resources Resources { get; } = new Resources();

        public string GetString(int resId) => Resources.GetString(resId);

        public ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode) => SharedPreferences.Get(name);

        public Java.Lang.Object GetSystemService(string name)
        {
            lock (services)
            {
                if (!services.TryGetValue(name, out var service))
                {
                    switch (name)
                    {
                        case WifiService: service = new Android.Net.Wifi.WifiManager(); break;
                        case ConnectivityService: service = new Android.Net.ConnectivityManager(); break;
                        case NotificationService: service = new NotificationManager(); break;
                        case InputMethodService: service = new Android.Views.InputMethods.InputMethodManager(); break;
                    }
                    services[name] = service;
                }
                return service;
            }
        }

        /// <summary>
        /// An intent naming an activity of the app starts it on the stack; any other intent
        /// (browser, dialler, settings) leaves the app and is recorded.
        /// </summary>
        public virtual void StartActivity(Intent intent)
        {
            Activity.Start(intent, this as Activity, null);
        }
    }

    public sealed class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which) { Which = which; }
        public int Which { get; }
    }

    [Flags]
    public enum ActivityFlags
    {
        GrantReadUriPermission = 0x1,
        FromBackground = 0x4,
        NoHistory = 0x40000000,
        SingleTop = 0x20000000,
        NewTask = 0x10000000,
        ClearTop = 0x4000000,
        ReorderToFront = 0x20000,
        ClearWhenTaskReset = 0x80000,
        ClearTask = 0x8000,
    }

    public enum FileCreationMode { Private = 0 }

    public class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionDial = "android.intent.action.DIAL";
        public const string CategoryDefault = "android.intent.category.DEFAULT";

        public Intent() { }
        public Intent(string action) { Action = action; }
        public Intent(string action, Android.Net.Uri uri) { Action = action; Data = uri; }
        public Intent(Context packageContext, Type type) { Component = type; }

        public string Action { get; set; }
        public Type Component { get; }
        public Android.Net.Uri Data { get; private set; }
        public string Type { get; private set; }
        public string Package { get; private set; }
        public ActivityFlags Flags { get; private set; }
        public Bundle Extras { get; private set; }

        public Intent SetFlags(ActivityFlags flags) { Flags = flags; return this; }
        public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }
        public Intent SetData(Android.Net.Uri data) { Data = data; return this; }
        public Intent SetType(string type) { Type = type; return this; }
        public Intent SetDataAndType(Android.Net.Uri data, string type) { Data = data; Type = type; return this; }
        public Intent SetPackage(string packageName) { Package = packageName; return this; }

        public Intent PutExtra(string name, string value) { ExtrasBundle().PutString(name, value); return this; }
        public Intent PutExtra(string name, bool value) { ExtrasBundle().PutBoolean(name, value); return this; }
        /// <summary>
        /// Stores the number as a string, unlike Android, which keeps an int extra; so here
        /// GetStringExtra on this key gives the digits and GetIntExtra parses extras put as
        /// strings, where Android would give null and the default.
        /// </summary>
        public Intent PutExtra(string name, int value) { ExtrasBundle().PutString(name, value.ToString()); return this; }

        public string GetStringExtra(string name) => Extras?.GetString(name);
        public bool GetBooleanExtra(string name, bool defaultValue) => Extras == null ? defaultValue : Extras.GetBoolean(name, defaultValue);
        public int GetIntExtra(string name, int defaultValue) => int.TryParse(Extras?.GetString(name), out var value) ? value : defaultValue;

        private Bundle ExtrasBundle() => Extras ?? (Extras = new Bundle());

        public override string ToString() => Component?.Name ?? (Action + " " + Data + (Type == null ? "" : " " + Type)).Trim();
    }

    public interface ISharedPreferences
    {
        ISharedPreferencesEditor Edit();
        int GetInt(string key, int defValue);
        string GetString(string key, string defValue);
    }

    public interface ISharedPreferencesEditor
    {
        bool Commit();
        ISharedPreferencesEditor PutInt(string key, int value);
        ISharedPreferencesEditor PutString(string key, string value);
    }

    /// <summary>One preferences file: a JSON object of string and number values.</summary>
    internal sealed class SharedPreferences : ISharedPreferences, ISharedPreferencesEditor
    {
        private static readonly Dictionary<string, SharedPreferences> files = new Dictionary<string, SharedPreferences>();
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();
        private readonly string path;

        private SharedPreferences(string path)
        {
            this.path = path;
            if (File.Exists(path))
            {
                foreach (var property in JsonDocument.Parse(File.ReadAllText(path)).RootElement.EnumerateObject())
                {
                    values[property.Name] = property.Value.ValueKind == JsonValueKind.Number ? (object)property.Value.GetInt32() : property.Value.GetString();
                }
            }
        }

        public static SharedPreferences Get(string name)
        {
            lock (files)
            {
                var path = Path.Combine(Phone.DataFolder, "shared_prefs", name + ".json");
                if (!files.TryGetValue(path, out var preferences))
                {
                    files[path] = preferences = new SharedPreferences(path);
                }
                return preferences;
            }
        }

        /// <summary>
        /// Returns the preferences themselves, unlike Android, whose editor buffers changes until
        /// Commit; here every Put is seen by GetInt and GetString at once, even if Commit never
        /// runs.
        /// </summary>
        public ISharedPreferencesEditor Edit() => this;

        public int GetInt(string key, int defValue)
        {
            lock (values)
            {
                return values.TryGetValue(key, out var value) ? (int)value : defValue;
            }
        }

        public string GetString(string key, string defValue)
        {
            lock (values)
            {
                return values.TryGetValue(key, out var value) ? (string)value : defValue;
            }
        }

        public ISharedPreferencesEditor PutInt(string key, int value)
        {
            lock (values)
            {
                values[key] = value;
            }
            return this;
        }

        public ISharedPreferencesEditor PutString(string key, string value)
        {
            lock (values)
            {
                if (value == null)
                {
                    values.Remove(key);
                }
                else
                {
                    values[key] = value;
                }
            }
            return this;
        }

        public bool Commit()
        {
            lock (values)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllText(path, JsonSerializer.Serialize(values));
            }
            return true;
        }
    }
}

namespace Android.Content.PM
{
    public class ApplicationInfo : Java.Lang.Object
    {
        /// <summary>
        /// Gives the process id, unlike Android, where the uid is the Linux user id the app runs
        /// under.
        /// </summary>
        public int Uid => System.Environment.ProcessId;
    }

    public class PackageInfo : Java.Lang.Object
    {
        public string VersionName => AppResources.VersionName;
    }

    [Flags]
    public enum PackageInfoFlags { Activities = 1 }

    public enum Permission { Denied = -1, Granted = 0 }

    public enum ScreenOrientation { Unspecified = -1, Portrait = 1, FullUser = 13 }

    public class PackageManager : Java.Lang.Object
    {
        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags) => Installed(packageName);

        public ApplicationInfo GetApplicationInfo(string packageName, PackageInfoFlags flags)
        {
            Installed(packageName);
            return new ApplicationInfo();
        }

        /// <summary>The launcher activity's intent of an installed package, or null.</summary>
        public Intent GetLaunchIntentForPackage(string packageName)
        {
            if (packageName != AppResources.PackageName)
            {
                return null;
            }
            var launcher = Phone.App.GetTypes().Single(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            return new Intent(Phone.Application, launcher);
        }

        /// <summary>Only the app itself is installed on the stand-in phone.</summary>
        private static PackageInfo Installed(string packageName)
        {
            if (packageName != AppResources.PackageName)
            {
                throw new NameNotFoundException(packageName);
            }
            return new PackageInfo();
        }

        public class NameNotFoundException : Exception
        {
            public NameNotFoundException(string name) : base(name) { }
        }
    }
}

namespace Android.Content.Res
{
    public class Configuration : Java.Lang.Object
    {
        public Java.Util.Locale Locale { get; } = new Java.Util.Locale();
    }

    public class Resources : Java.Lang.Object
    {
        public Configuration Configuration { get; } = new Configuration();
        public Android.Util.DisplayMetrics DisplayMetrics { get; } = new Android.Util.DisplayMetrics();

        public string GetString(int id) => AppResources.String(id);

        public Android.Graphics.Color GetColor(int id) => AppResources.Color(id);

        public class NotFoundException : Exception
        {
            public NotFoundException(string message) : base(message) { }
        }
    }

    /// <summary>The app's assets: the files of 004_TelsaRio/Assets, embedded in the app assembly.</summary>
    public class AssetManager : Java.Lang.Object
    {
        /// <summary>A missing file throws as it would on a phone.</summary>
        public Stream Open(string fileName)
        {
            return Phone.App.GetManifestResourceStream("Assets/" + fileName) ?? throw new FileNotFoundException(fileName);
        }

        public AssetFileDescriptor OpenFd(string fileName)
        {
            using (var stream = Open(fileName))
            {
                return new AssetFileDescriptor { Length = stream.Length };
            }
        }
    }

    public class AssetFileDescriptor : Java.Lang.Object
    {
        /// <summary>
        /// FileDescriptor stays null and StartOffset zero here, unlike Android, which gives an open
        /// descriptor and the asset's offset inside the package; only Length is set, by OpenFd.
        /// </summary>
        public Java.IO.FileDescriptor FileDescriptor { get; }
        public long Length { get; internal set; }
        public long StartOffset { get; }
    }
}
