// Stand-in of Android.OS: only the members the app calls.
using System;
using System.Collections.Generic;

namespace Android.OS
{
    public sealed class Bundle : Java.Lang.Object
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public bool IsEmpty => values.Count == 0;

        public void PutString(string key, string value) => values[key] = value;
        public void PutBoolean(string key, bool value) => values[key] = value;
        public void PutInt(string key, int value) => values[key] = value;

        public string GetString(string key) => values.TryGetValue(key, out var v) ? v as string : null;
        public bool GetBoolean(string key) => GetBoolean(key, false);
        public bool GetBoolean(string key, bool defaultValue) => values.TryGetValue(key, out var v) && v is bool b ? b : defaultValue;
        public int GetInt(string key) => values.TryGetValue(key, out var v) && v is int i ? i : 0;
    }

    public enum BuildVersionCodes
    {
        Lollipop = 21,
        M = 23,
        O = 26,
        OMr1 = 27,
    }

    public static class Build
    {
        public static string Model => "StandIn";

        public static class VERSION
        {
            /// <summary>
            /// Fixed at API level 27, so every version check sees Android 8.1 on any machine.
            /// </summary>
            public static BuildVersionCodes SdkInt => BuildVersionCodes.OMr1;
            public static string Sdk => ((int)SdkInt).ToString();
            public static string Release => "8.1.0";
        }

        public static class VERSION_CODES
        {
            public const int Lollipop = 21;
            public const int M = 23;
        }
    }

    public static class Environment
    {
        public static Java.IO.File ExternalStorageDirectory => new Java.IO.File(System.IO.Path.Combine(StandIn.Phone.DataFolder, "sdcard"));
    }
}
