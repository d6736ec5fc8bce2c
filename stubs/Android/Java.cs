// Stand-in of Mono.Android's Java binding types (Java.Lang, Java.Util, Java.IO, Android.Runtime):
// only the members the app calls, with plain .NET behaviour.
using System;
using System.Collections.Generic;

namespace Android.Runtime
{
    public interface IJavaObject : IDisposable
    {
        IntPtr Handle { get; }
    }

    public enum JniHandleOwnership { DoNotTransfer = 0, TransferLocalRef = 1, TransferGlobalRef = 2 }

    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue | AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class GeneratedEnumAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class PreserveAttribute : Attribute
    {
        public bool AllMembers { get; set; }
        public bool Conditional { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Constructor | AttributeTargets.Field)]
    public sealed class RegisterAttribute : Attribute
    {
        public RegisterAttribute(string name) { }
        public RegisterAttribute(string name, string signature, string connector) { }
    }

    public static class ResourceIdManager
    {
        public static void UpdateIdValues() { }
    }
}

namespace Java.Lang
{
    public interface ICharSequence
    {
        string ToString();
    }

    public class Object : Android.Runtime.IJavaObject
    {
        private readonly object value;

        public Object() { }
        public Object(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) { }
        private Object(object value) { this.value = value; }

        /// <summary>
        /// Always zero here; on Android it is the object's JNI reference.
        /// </summary>
        public IntPtr Handle => IntPtr.Zero;

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing) { }

        public override string ToString()
        {
            return value != null ? value.ToString() : base.ToString();
        }

        public override bool Equals(object obj)
        {
            if (value != null && obj is Object other)
            {
                return Equals(value, other.value);
            }
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return value != null ? value.GetHashCode() : base.GetHashCode();
        }

        public static implicit operator Object(string value) => value == null ? null : new Object(value);
        public static implicit operator Object(int value) => new Object(value);
        public static implicit operator Object(long value) => new Object(value);
        public static implicit operator Object(bool value) => new Object(value);
        public static implicit operator Object(float value) => new Object(value);
        public static implicit operator Object(double value) => new Object(value);
        public static explicit operator string(Object value) => value?.ToString();
        public static explicit operator int(Object value) => Convert.ToInt32(value.value);
        public static explicit operator bool(Object value) => Convert.ToBoolean(value.value);
    }

    public sealed class String : Object, ICharSequence
    {
        private readonly string value;
        public String(string value) { this.value = value; }
        public override string ToString() => value;
    }

    public sealed class Float : Object
    {
        private readonly float value;
        public Float(float value) { this.value = value; }
        public override string ToString() => value.ToString(System.Globalization.CultureInfo.InvariantCulture);
    }

    public class Runtime : Object
    {
        private static readonly Runtime runtime = new Runtime();
        public static Runtime GetRuntime() => runtime;
        /// <summary>
        /// Computed from the .NET garbage collector's figures, not from a Java heap as on Android.
        /// </summary>
        public long FreeMemory() => GC.GetGCMemoryInfo().TotalAvailableMemoryBytes - GC.GetTotalMemory(false);
    }
}

namespace Java.Util
{
    public class Locale : Java.Lang.Object
    {
        public override string ToString() => System.Globalization.CultureInfo.CurrentCulture.Name.Replace('-', '_');
    }

    public class TimeZone : Java.Lang.Object
    {
        public string ID { get; private set; }
        /// <summary>
        /// On Windows this is a Windows zone name, unlike Android's region ids such as those of the
        /// tz database.
        /// </summary>
        public static TimeZone Default => new TimeZone { ID = TimeZoneInfo.Local.Id };
    }

    public class BitSet : Java.Lang.Object
    {
        private readonly HashSet<int> bits = new HashSet<int>();
        public void Set(int bitIndex) => bits.Add(bitIndex);
    }
}

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        public File(string path) { Path = path; }
        public string Path { get; }
    }

    public class FileDescriptor : Java.Lang.Object
    {
    }
}
