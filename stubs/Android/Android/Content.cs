// Stand-in for android.content: contexts, intents, receivers, shared preferences and the package
// manager of the stand-in device. Every context works against the device's one app.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using Android.Content.PM;
using Android.Content.Res;
using StandIn;

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        public const string AudioService = "audio";
        public const string LocationService = "location";
        public const string NotificationService = "notification";
        public const string AlarmService = "alarm";
        public const string ConnectivityService = "connectivity";
        public const string ActivityService = "activity";
        public const string LayoutInflaterService = "layout_inflater";

        protected Context() { }
        protected Context(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }

        public virtual Context ApplicationContext => Android.App.Application.Context;
        public Resources Resources => Resources.Instance;
        public AssetManager Assets => AssetManager.Instance;
        public string PackageName => Host.PackageName;
        public PackageManager PackageManager { get; } = new PackageManager();

        public virtual Java.Lang.Object GetSystemService(string name) => Host.GetSystemService(name, this);
        public string GetString(int resId) => Resources.GetString(resId);

        public ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode) => SharedPreferences.Get(name);
        public Java.IO.File GetFileStreamPath(string name) => name.Contains('/')
            ? throw new Java.Lang.IllegalArgumentException("File " + name + " contains a path separator")
            : new Java.IO.File(Device.FilesDir, name);
        /// <summary>
        /// Unlike Android, which rejects a name holding a path separator with
        /// IllegalArgumentException, this stub passes it to Path.Combine, so a slash reaches a
        /// subfolder.
        /// </summary>
        public Stream OpenFileOutput(string name, FileCreationMode mode) =>
            new FileStream(Path.Combine(Device.FilesDir, name), mode == FileCreationMode.Append ? FileMode.Append : FileMode.Create);

        public virtual void StartActivity(Intent intent) => Host.StartActivity(this, intent);
        public void StartActivity(Type type) => StartActivity(new Intent(this, type));
        public virtual void SendBroadcast(Intent intent) => Host.SendBroadcast(intent);
        public Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter) => RegisterReceiver(receiver, filter, 0);

        /// <summary>
        /// The flags are ignored and null is always returned; Android returns the first sticky
        /// broadcast that matches the filter, if any.
        /// </summary>
        public Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter, ReceiverFlags flags)
        {
            Host.RegisterReceiver(receiver, filter);
            return null;
        }
    }

    public class ContextWrapper : Context
    {
        public ContextWrapper(Context @base) { BaseContext = @base; }
        protected ContextWrapper() { }
        protected ContextWrapper(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }

        public Context BaseContext { get; private set; }

        protected virtual void AttachBaseContext(Context @base) => BaseContext = @base;
        internal void Attach(Context @base) => AttachBaseContext(@base);
    }

    [Flags]
    public enum ActivityFlags
    {
        ClearTop = 0x4000000,
        NoHistory = 0x40000000,
        NewTask = 0x10000000
    }

    [Flags]
    public enum ReceiverFlags
    {
        Exported = 0x2,
        NotExported = 0x4
    }

    public enum FileCreationMode
    {
        Private = 0,
        Append = 32768
    }

    public enum TrimMemory
    {
        UiHidden = 20,
        Complete = 80
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionDial = "android.intent.action.DIAL";
        public const string ActionView = "android.intent.action.VIEW";
        public const string ExtraEmail = "android.intent.extra.EMAIL";
        public const string ExtraStream = "android.intent.extra.STREAM";

        readonly Android.OS.Bundle _extras = new Android.OS.Bundle();
        readonly List<string> _names = new List<string>();

        public Intent() { }
        public Intent(string action) { Action = action; }
        public Intent(Context packageContext, Type type) { Component = type; }

        /// <summary>A copy of another intent, extras included.</summary>
        public Intent(Intent original)
        {
            Action = original.Action;
            Component = original.Component;
            Data = original.Data;
            Type = original.Type;
            Package = original.Package;
            Flags = original.Flags;
            FillIn(original);
        }

        /// <summary>Adds another intent's extras to this one's.</summary>
        internal void FillIn(Intent other)
        {
            foreach (var name in other._names)
                Put(name, other._extras.Get(name));
        }

        public string Action { get; private set; }
        public Type Component { get; private set; }
        public Android.Net.Uri Data { get; private set; }
        public string Type { get; private set; }
        public string Package { get; private set; }
        public ActivityFlags Flags { get; private set; }

        public Android.OS.Bundle Extras => _names.Count == 0 ? null : _extras;

        public Intent SetAction(string action) { Action = action; return this; }
        public Intent SetPackage(string package) { Package = package; return this; }
        public Intent SetType(string type) { Type = type; return this; }
        public Intent SetData(Android.Net.Uri data) { Data = data; return this; }
        public Intent SetDataAndType(Android.Net.Uri data, string type) { Data = data; Type = type; return this; }
        public Intent SetFlags(ActivityFlags flags) { Flags = flags; return this; }
        public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }

        public Intent PutExtra(string name, string value) => Put(name, value);
        public Intent PutExtra(string name, bool value) => Put(name, value);
        public Intent PutExtra(string name, int value) => Put(name, value);
        public Intent PutExtra(string name, Java.Lang.Object value) => Put(name, value);
        public Intent PutExtra(string name, string[] value) => Put(name, value);

        Intent Put(string name, object value)
        {
            _extras.Put(name, value);
            if (!_names.Contains(name))
                _names.Add(name);
            return this;
        }

        public void RemoveExtra(string name)
        {
            _extras.Remove(name);
            _names.Remove(name);
        }

        public string GetStringExtra(string name) => _extras.Get(name) as string;
        public string[] GetStringArrayExtra(string name) => _extras.Get(name) as string[];
        public int GetIntExtra(string name, int defaultValue) => _extras.GetInt(name, defaultValue);
        public bool GetBooleanExtra(string name, bool defaultValue) => _extras.GetBoolean(name, defaultValue);
        public Java.Lang.Object GetParcelableExtra(string name) => _extras.Get(name) as Java.Lang.Object;

        /// <summary>Same target as another intent, extras aside (Android's filterEquals).</summary>
        internal bool FilterEquals(Intent other) =>
            other != null && Action == other.Action && Component == other.Component && Type == other.Type
            && Data?.ToString() == other.Data?.ToString() && Package == other.Package;

        internal int FilterHash() => HashCode.Combine(Action, Component, Type, Data?.ToString(), Package);

        public override string ToString()
        {
            var parts = new List<string>();
            if (Action != null) parts.Add(Action);
            if (Component != null) parts.Add(Component.Name);
            if (Data != null) parts.Add(Data.ToString());
            if (Type != null) parts.Add(Type);
            return string.Join(" ", parts);
        }
    }

    public class IntentFilter : Java.Lang.Object
    {
        readonly List<string> _actions = new List<string>();
        public void AddAction(string action) => _actions.Add(action);
        /// <summary>
        /// Only the action is compared; Android's matching also checks the filter's categories and
        /// data, so an intent with data would not match an action-only filter there.
        /// </summary>
        internal bool Matches(Intent intent) => _actions.Contains(intent.Action);
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class BroadcastReceiverAttribute : Attribute
    {
        public bool Exported { get; set; }
    }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which) { Which = which; }
        public int Which { get; }
    }

    public class ActivityNotFoundException : Android.Util.AndroidRuntimeException { }

    public class IntentSender : Java.Lang.Object
    {
        public class SendIntentException : Java.Lang.Exception { }
    }

    public class ContentValues : Java.Lang.Object { }

    [AttributeUsage(AttributeTargets.Class)]
    public class ContentProviderAttribute : Attribute
    {
        public ContentProviderAttribute(string[] authorities) { Authorities = authorities; }
        public string[] Authorities { get; }
        public bool Exported { get; set; }
    }

    public abstract class ContentProvider : Java.Lang.Object
    {
        public Context Context => Android.App.Application.Context;
        public abstract int Delete(Android.Net.Uri uri, string selection, string[] selectionArgs);
        public abstract string GetType(Android.Net.Uri uri);
        public abstract Android.Net.Uri Insert(Android.Net.Uri uri, ContentValues values);
        public abstract bool OnCreate();
        public abstract Android.Database.ICursor Query(Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder);
        public abstract int Update(Android.Net.Uri uri, ContentValues values, string selection, string[] selectionArgs);
        /// <summary>
        /// Returns null by default, whereas Android's ContentProvider.openFile throws
        /// FileNotFoundException unless a provider overrides it.
        /// </summary>
        public virtual Android.OS.ParcelFileDescriptor OpenFile(Android.Net.Uri uri, string mode) => null;
    }

    public interface ISharedPreferences : IDisposable
    {
        int GetInt(string key, int defValue);
        bool GetBoolean(string key, bool defValue);
        string GetString(string key, string defValue);
        ISharedPreferencesEditor Edit();
    }

    public interface ISharedPreferencesEditor : IDisposable
    {
        ISharedPreferencesEditor PutInt(string key, int value);
        ISharedPreferencesEditor PutBoolean(string key, bool value);
        ISharedPreferencesEditor PutString(string key, string value);
        ISharedPreferencesEditor Clear();
        bool Commit();
        void Apply();
    }

    /// <summary>Shared preferences kept as one JSON file per name in the device's data folder.</summary>
    class SharedPreferences : Java.Lang.Object, ISharedPreferences
    {
        static readonly Dictionary<string, SharedPreferences> _open = new Dictionary<string, SharedPreferences>();
        readonly string _path;
        JsonObject _values;

        SharedPreferences(string path)
        {
            _path = path;
            _values = File.Exists(path) ? (JsonObject)JsonNode.Parse(File.ReadAllText(path)) : new JsonObject();
        }

        public static SharedPreferences Get(string name)
        {
            var path = Path.Combine(Device.PrefsDir, name + ".json");
            lock (_open)
            {
                if (!_open.TryGetValue(path, out var prefs))
                    _open[path] = prefs = new SharedPreferences(path);
                return prefs;
            }
        }

        JsonNode Value(string key)
        {
            lock (this)
                return _values[key]?.DeepClone();
        }

        /// <summary>
        /// A stored value of another type gives the default here; Android throws ClassCastException
        /// instead.
        /// </summary>
        public int GetInt(string key, int defValue) => Value(key) is JsonValue v && v.TryGetValue(out int i) ? i : defValue;
        public bool GetBoolean(string key, bool defValue) => Value(key) is JsonValue v && v.TryGetValue(out bool b) ? b : defValue;
        public string GetString(string key, string defValue) => Value(key) is JsonValue v && v.TryGetValue(out string s) ? s : defValue;
        public ISharedPreferencesEditor Edit() => new Editor(this);

        class Editor : Java.Lang.Object, ISharedPreferencesEditor
        {
            readonly SharedPreferences _prefs;
            readonly List<Action<JsonObject>> _changes = new List<Action<JsonObject>>();

            public Editor(SharedPreferences prefs) { _prefs = prefs; }

            ISharedPreferencesEditor Change(Action<JsonObject> change)
            {
                _changes.Add(change);
                return this;
            }

            public ISharedPreferencesEditor PutInt(string key, int value) => Change(o => o[key] = value);
            public ISharedPreferencesEditor PutBoolean(string key, bool value) => Change(o => o[key] = value);
            public ISharedPreferencesEditor PutString(string key, string value) => Change(o => o[key] = value);
            /// <summary>
            /// Changes run in the order they were queued, so a Clear after a Put wipes it; Android
            /// always performs the clear first, whatever the call order.
            /// </summary>
            public ISharedPreferencesEditor Clear() => Change(o => o.Clear());

            public bool Commit()
            {
                lock (_prefs)
                {
                    foreach (var change in _changes)
                        change(_prefs._values);
                    _changes.Clear();
                    File.WriteAllText(_prefs._path, _prefs._values.ToJsonString());
                }
                // Always true, with a failed write surfacing as an exception from
                // File.WriteAllText, whereas Android's commit returns false on failure.
                return true;
            }

            /// <summary>
            /// Writes to disk synchronously, unlike Android's apply, which updates memory at once
            /// and writes in the background.
            /// </summary>
            public void Apply() => Commit();
        }
    }
}

namespace Android.Content.PM
{
    public enum Permission
    {
        Denied = -1,
        Granted = 0
    }

    public enum ScreenOrientation
    {
        Portrait = 1
    }

    public class PackageManager : Java.Lang.Object
    {
        public const string FeatureTelephony = "android.hardware.telephony";
        /// <summary>
        /// Only telephony is reported present; Android answers from the device's real feature list.
        /// </summary>
        public bool HasSystemFeature(string name) => name == FeatureTelephony;
    }
}
