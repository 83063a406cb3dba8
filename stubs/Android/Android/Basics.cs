// Stand-in for the small Android platform pieces the app calls: runtime glue, logging, text,
// URIs, providers, permissions and OS helpers, behaving as the stand-in device.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Android.Runtime
{
    public enum JniHandleOwnership
    {
        DoNotTransfer = 0,
        TransferLocalRef = 1
    }

    [AttributeUsage(AttributeTargets.All)]
    public class GeneratedEnumAttribute : Attribute { }

    public struct JValue
    {
        public JValue(Java.Lang.Object value) { Value = value; }
        public Java.Lang.Object Value { get; }
    }

    /// <summary>
    /// JNI calls into Java classes. The stand-in device has no Java classes besides its own, so a
    /// lookup finds nothing (a zero handle) and a call through a zero handle throws.
    /// </summary>
    public static class JNIEnv
    {
        public static IntPtr FindClass(string name) => IntPtr.Zero;
        public static IntPtr GetStaticMethodID(IntPtr klass, string name, string signature) => IntPtr.Zero;

        public static void CallStaticVoidMethod(IntPtr klass, IntPtr method, params JValue[] args)
        {
            if (klass == IntPtr.Zero || method == IntPtr.Zero)
                throw new Java.Lang.Exception("java.lang.NoSuchMethodError");
        }
    }

    public class JavaDictionary : Java.Lang.Object
    {
        readonly Dictionary<object, object> _items = new Dictionary<object, object>();

        public JavaDictionary() { }

        public JavaDictionary(JavaDictionary other)
        {
            foreach (var pair in other._items)
                _items[pair.Key] = pair.Value;
        }

        public void Add(object key, object value) => _items.Add(key, value);
    }

    public static class Extensions
    {
        public static T JavaCast<T>(this Java.Lang.Object instance) where T : class => (T)(object)instance;
    }
}

namespace Android.Util
{
    public static class Log
    {
        public static int Debug(string tag, string msg) => Write("D", tag, msg);
        public static int Info(string tag, string msg) => Write("I", tag, msg);
        public static int Error(string tag, string msg) => Write("E", tag, msg);

        static int Write(string level, string tag, string msg)
        {
            Console.Error.WriteLine(level + "/" + tag + ": " + msg);
            // Always 0 in this stub; Android's Log methods return the number of bytes written.
            return 0;
        }
    }

    /// <summary>The attributes of a view element in a layout file.</summary>
    public interface IAttributeSet
    {
        string GetAttributeValue(string ns, string name);
    }

    public class AndroidRuntimeException : Java.Lang.Exception { }
}

namespace Android.Text
{
    public interface ISpanned : Java.Lang.ICharSequence { }

    public static class Html
    {
        class Spanned : Java.Lang.String, ISpanned
        {
            public Spanned(string text) : base(text) { }
        }

        /// <summary>The text of an HTML fragment: line breaks kept, tags dropped, entities decoded.</summary>
        public static ISpanned FromHtml(string source)
        {
            var text = Regex.Replace(source ?? string.Empty, @"<br\s*/?>", "\n", RegexOptions.IgnoreCase);
            text = Regex.Replace(text, "<[^>]*>", string.Empty);
            return new Spanned(System.Net.WebUtility.HtmlDecode(text));
        }
    }
}

namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        readonly string _text;
        Uri(string text) { _text = text; }

        public static Uri Parse(string text) => new Uri(text);
        /// <summary>
        /// Scheme, part and fragment are joined as given, unlike Android's fromParts, which encodes
        /// the scheme-specific part and the fragment.
        /// </summary>
        public static Uri FromParts(string scheme, string ssp, string fragment) =>
            new Uri(scheme + ":" + ssp + (fragment == null ? string.Empty : "#" + fragment));
        /// <summary>
        /// The path is used as it is, whereas Android's fromFile encodes path characters other than
        /// the slash.
        /// </summary>
        public static Uri FromFile(Java.IO.File file) => new Uri("file://" + file.AbsolutePath);
        /// <summary>As Android: the segment is appended as it is (already encoded), after one slash.</summary>
        public static Uri WithAppendedPath(Uri baseUri, string pathSegment) =>
            new Uri(baseUri._text.EndsWith("/") ? baseUri._text + pathSegment : baseUri._text + "/" + pathSegment);

        string EncodedPath
        {
            get
            {
                var scheme = _text.IndexOf("://", StringComparison.Ordinal);
                var rest = scheme < 0 ? _text : _text.Substring(scheme + 3);
                var slash = rest.IndexOf('/');
                return slash < 0 ? string.Empty : rest.Substring(slash);
            }
        }

        public string Path => System.Uri.UnescapeDataString(EncodedPath);

        /// <summary>The last segment of the path, decoded (so an encoded slash stays inside it).</summary>
        public string LastPathSegment =>
            System.Uri.UnescapeDataString(EncodedPath.Split('/', StringSplitOptions.RemoveEmptyEntries).LastOrDefault() ?? string.Empty);

        public override string ToString() => _text;
    }

    public class NetworkInfo : Java.Lang.Object
    {
        public bool IsConnected => true;
    }

    public class ConnectivityManager : Java.Lang.Object
    {
        /// <summary>
        /// Never null and always connected here; on Android this is null when no network is active.
        /// </summary>
        public NetworkInfo ActiveNetworkInfo => new NetworkInfo();
    }
}

namespace Android.Database
{
    public interface ICursor { }
}

namespace Android.Provider
{
    public static class Settings
    {
        public const string ActionApplicationDetailsSettings = "android.settings.APPLICATION_DETAILS_SETTINGS";
        public const string ActionLocationSourceSettings = "android.settings.LOCATION_SOURCE_SETTINGS";
    }
}

namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string RecordAudio = "android.permission.RECORD_AUDIO";
        }
    }

    public static class Resource
    {
        public static class Id
        {
            /// <summary>The action bar's Up (home) item.</summary>
            public const int Home = 16908332;
        }
    }
}

namespace Android.OS
{
    public class Bundle : Java.Lang.Object
    {
        readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public void PutString(string key, string value) => _values[key] = value;
        internal void Put(string key, object value) => _values[key] = value;
        internal bool Remove(string key) => _values.Remove(key);
        internal object Get(string key) => _values.TryGetValue(key, out var value) ? value : null;

        public string GetString(string key, string defaultValue) => _values.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        public int GetInt(string key, int defaultValue) => _values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public bool GetBoolean(string key, bool defaultValue) => _values.TryGetValue(key, out var v) && v is bool b ? b : defaultValue;
    }

    public static class Environment
    {
        public const string MediaMounted = "mounted";
        /// <summary>
        /// Always reports mounted, unlike Android, where the state follows the actual storage.
        /// </summary>
        public static string ExternalStorageState => MediaMounted;
        public static Java.IO.File ExternalStorageDirectory => new Java.IO.File(StandIn.Device.Settings.DataFolder, "sdcard");
    }

    public static class StrictMode
    {
        /// <summary>
        /// Ignores the policy; Android applies it to the process.
        /// </summary>
        public static void SetVmPolicy(VmPolicy policy) { }

        public class VmPolicy : Java.Lang.Object
        {
            public class Builder : Java.Lang.Object
            {
                public VmPolicy Build() => new VmPolicy();
            }
        }
    }

    public static class SystemClock
    {
        public static long ElapsedRealtime() => System.Environment.TickCount64;
    }

    public static class Debug
    {
        /// <summary>
        /// Reports managed garbage-collector figures rather than the native heap that Android
        /// measures.
        /// </summary>
        public static long NativeHeapAllocatedSize => GC.GetTotalMemory(false);
        public static long NativeHeapSize => GC.GetGCMemoryInfo().HeapSizeBytes;
        public static long NativeHeapFreeSize => NativeHeapSize - NativeHeapAllocatedSize;
    }

    public enum ParcelFileMode
    {
        ReadOnly = 268435456
    }

    public class ParcelFileDescriptor : Java.Lang.Object
    {
        /// <summary>
        /// Ignores the file and mode and never throws, unlike Android, which throws
        /// FileNotFoundException when the file cannot be opened.
        /// </summary>
        public static ParcelFileDescriptor Open(Java.IO.File file, ParcelFileMode mode) => new ParcelFileDescriptor();
    }
}
