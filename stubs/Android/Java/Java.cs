// Stand-in for the Java runtime types the app sees through Xamarin (java.lang, java.io,
// java.util) on the stand-in device.
using System;
using System.Globalization;

namespace Java.Lang
{
    public class Object : IDisposable
    {
        public Object() { }
        public Object(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) { Handle = handle; }

        public IntPtr Handle { get; }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases nothing in this stub; in Xamarin, disposing drops the reference to the Java
        /// peer.
        /// </summary>
        protected virtual void Dispose(bool disposing) { }

        public static implicit operator Object(string value) => value == null ? null : new String(value);
        public static implicit operator Object(int value) => new Integer(value);
        public static explicit operator int(Object value) => ((Integer)value).IntValue();
    }

    public class Integer : Object
    {
        readonly int _value;
        public Integer(int value) { _value = value; }
        public int IntValue() => _value;
    }

    public interface ICharSequence
    {
        string ToString();
    }

    public class String : Object, ICharSequence
    {
        readonly string _value;
        public String(string value) { _value = value; }
        public override string ToString() => _value;
    }

    public class Exception : System.Exception
    {
        public Exception() { }
        public Exception(string message) : base(message) { }
        public void PrintStackTrace() => Console.Error.WriteLine(this);
    }

    public class IllegalStateException : Exception
    {
        public IllegalStateException(string message) : base(message) { }
    }

    public class IllegalArgumentException : Exception
    {
        public IllegalArgumentException(string message) : base(message) { }
    }

    public class Runtime : Object
    {
        static readonly Runtime _runtime = new Runtime();
        public static Runtime GetRuntime() => _runtime;
        public long TotalMemory() => GC.GetGCMemoryInfo().HeapSizeBytes;
        public long MaxMemory() => GC.GetGCMemoryInfo().TotalAvailableMemoryBytes;
        public long FreeMemory() => TotalMemory() - GC.GetTotalMemory(false);
    }
}

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        public File(string path) { Path = path; }
        public File(string parent, string child) { Path = System.IO.Path.Combine(parent, child); }
        public File(File parent, string child) : this(parent.Path, child) { }

        public string Path { get; }
        public string AbsolutePath => System.IO.Path.GetFullPath(Path);
        public bool Exists() => System.IO.File.Exists(Path) || System.IO.Directory.Exists(Path);
    }
}

namespace Java.Util
{
    public enum CalendarField
    {
        Millisecond = 14
    }

    public class TimeZone : Java.Lang.Object
    {
        public static TimeZone Default => new TimeZone();
    }

    /// <summary>Local calendar time in milliseconds since the epoch.</summary>
    public class Calendar : Java.Lang.Object
    {
        DateTime _time = DateTime.Now;

        /// <summary>
        /// The zone is ignored and the calendar holds local time now; Java's Calendar uses the
        /// given zone.
        /// </summary>
        public static Calendar GetInstance(TimeZone zone) => new Calendar();

        /// <summary>
        /// Only the millisecond field is handled and others are ignored, whereas Java's Calendar
        /// sets any field.
        /// </summary>
        public void Set(CalendarField field, int value)
        {
            if (field == CalendarField.Millisecond)
                _time = _time.AddMilliseconds(value - _time.Millisecond);
        }

        public void Add(CalendarField field, int amount)
        {
            if (field == CalendarField.Millisecond)
                _time = _time.AddMilliseconds(amount);
        }

        public long TimeInMillis => new DateTimeOffset(_time).ToUnixTimeMilliseconds();
    }
}

namespace Java.Interop
{
    /// <summary>Marks a method that JavaScript (through a WebView) may call by the given name.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class ExportAttribute : Attribute
    {
        public ExportAttribute(string name) { Name = name; }
        public string Name { get; }
    }
}
