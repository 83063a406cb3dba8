// Stand-in for android.app: the application, activities with their action bar, android.app
// fragments, dialogs, pending intents, alarms, notifications and services, run by the stand-in
// device's host on its main thread.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.OS;
using Android.Views;
using StandIn;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ApplicationAttribute : Attribute
    {
        public string Theme { get; set; }
        public string Icon { get; set; }
        public string Label { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ActivityAttribute : Attribute
    {
        public string Theme { get; set; }
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
        public bool NoHistory { get; set; }
        public Android.Content.PM.ScreenOrientation ScreenOrientation { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ServiceAttribute : Attribute
    {
        public bool Exported { get; set; }
    }

    public class Application : ContextWrapper
    {
        public Application(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        /// <summary>The running app's Application object.</summary>
        public static Context Context { get; internal set; }

        public override Context ApplicationContext => this;

        public virtual void OnCreate() { }
    }

    public class Activity : ContextWrapper
    {
        internal readonly ActivityRecord Record;

        public Activity()
        {
            Record = new ActivityRecord(this);
            FragmentManager = new FragmentManager(Record.AppFragments);
            ActionBar = new ActionBar(Record);
        }

        public Intent Intent { get; set; }
        public FragmentManager FragmentManager { get; }
        public ActionBar ActionBar { get; }
        public MenuInflater MenuInflater => new MenuInflater(this);
        public LayoutInflater LayoutInflater => new LayoutInflater(this);

        public string Title
        {
            get => Record.Title;
            set => Record.Title = value;
        }

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnResume() { }
        protected virtual void OnPause() { }
        protected virtual void OnStop() { }
        protected virtual void OnDestroy() { }
        protected virtual void OnSaveInstanceState(Bundle outState) { }

        /// <summary>
        /// Always passes a null bundle to OnCreate, unlike Android, which passes the saved state
        /// when an activity is recreated.
        /// </summary>
        internal void PerformCreate() => OnCreate(null);
        internal void PerformStart() => OnStart();
        internal void PerformResume() => OnResume();
        internal void PerformPause() => OnPause();
        internal void PerformStop() => OnStop();
        internal void PerformDestroy() => OnDestroy();

        public virtual void SetTheme(int resid) => Record.Theme = ResourceStore.NameOf(resid);

        public void SetContentView(int layoutResID) => Record.Content = LayoutInflater.Inflate(layoutResID, null);

        public View FindViewById(int id) => Record.Content?.FindViewById(id);
        public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);

        public virtual void Finish() => Host.Finish(this);

        public void RunOnUiThread(Action action)
        {
            if (Device.Main.IsCurrent)
                action();
            else
                Device.Main.Post(action);
        }

        public void InvalidateOptionsMenu() => Record.InvalidateMenu();

        public virtual bool OnCreateOptionsMenu(IMenu menu) => true;
        public virtual bool OnPrepareOptionsMenu(IMenu menu) => true;
        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults) { }

        /// <summary>Back goes to the fragment back stack first, then ends the activity.</summary>
        public virtual void OnBackPressed()
        {
            if (!Record.PopAnyBackStack())
                Finish();
        }

        /// <summary>Back presses Back; volume keys change the music volume, as Android does.</summary>
        public virtual bool OnKeyDown(Keycode keyCode, KeyEvent e)
        {
            switch (keyCode)
            {
                case Keycode.Back:
                    OnBackPressed();
                    return true;
                case Keycode.VolumeUp:
                case Keycode.VolumeDown:
                    var audio = (Android.Media.AudioManager)GetSystemService(AudioService);
                    var step = keyCode == Keycode.VolumeUp ? 1 : -1;
                    audio.SetStreamVolume(Android.Media.Stream.Music, audio.GetStreamVolume(Android.Media.Stream.Music) + step, 0);
                    return true;
            }
            return false;
        }
    }

    public enum ActionBarDisplayOptions
    {
        HomeAsUp = 4,
        ShowCustom = 16
    }

    public class ActionBar : Java.Lang.Object
    {
        readonly ActivityRecord _record;
        internal ActionBar(ActivityRecord record) { _record = record; }

        public string Title
        {
            get => _record.Title;
            set => _record.Title = value;
        }

        public ActionBarDisplayOptions DisplayOptions { get; set; }

        public void SetDisplayHomeAsUpEnabled(bool showHomeAsUp) => _record.HomeAsUp = showHomeAsUp;
        /// <summary>
        /// These three do nothing in this stub, unlike Android, where they change the home area,
        /// logo and icon of the action bar.
        /// </summary>
        public void SetDisplayShowHomeEnabled(bool showHome) { }
        public void SetDisplayUseLogoEnabled(bool useLogo) { }
        public void SetIcon(int resId) { }
        public void SetCustomView(View view, LayoutParams layoutParams) => _record.CustomView = view;

        public class LayoutParams : ViewGroup.LayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
        }
    }

    public enum PopBackStackFlags
    {
        None = 0,
        Inclusive = 1
    }

    public class Fragment : FragmentBase
    {
        public Activity Activity => HostActivity;

        public override void OnAttach(Context context)
        {
            if (context is Activity activity)
                OnAttach(activity);
        }

        public virtual void OnAttach(Activity activity) { }
        public virtual void OnTrimMemory(TrimMemory level) { }
    }

    public class FragmentManager : Java.Lang.Object
    {
        readonly FragmentStack _stack;
        internal FragmentManager(FragmentStack stack) { _stack = stack; }

        public FragmentTransaction BeginTransaction() => new FragmentTransaction(_stack);
        public int BackStackEntryCount => _stack.BackStackEntryCount;
        public void PopBackStack() => _stack.PopLater();
        public bool PopBackStackImmediate() => _stack.Pop(false);
        /// <summary>
        /// The name is ignored here, unlike Android, which pops back to the entry with that name.
        /// </summary>
        public bool PopBackStackImmediate(string name, PopBackStackFlags flags) => _stack.Pop(flags == PopBackStackFlags.Inclusive);
    }

    public class FragmentTransaction : Java.Lang.Object
    {
        readonly FragmentStack.Transaction _transaction;
        internal FragmentTransaction(FragmentStack stack) { _transaction = new FragmentStack.Transaction(stack); }

        public FragmentTransaction Replace(int containerViewId, Fragment fragment) => Replace(containerViewId, fragment, null);

        public FragmentTransaction Replace(int containerViewId, Fragment fragment, string tag)
        {
            _transaction.Replace(containerViewId, fragment, tag);
            return this;
        }

        public FragmentTransaction AddToBackStack(string name)
        {
            _transaction.AddToBackStack = true;
            return this;
        }

        /// <summary>
        /// The animations are ignored and nothing is played, unlike Android.
        /// </summary>
        public FragmentTransaction SetCustomAnimations(int enter, int exit, int popEnter, int popExit) => this;
        public int Commit() => _transaction.Commit();
        public int CommitAllowingStateLoss() => _transaction.Commit();
    }

    public class Dialog : Java.Lang.Object
    {
        public Dialog(Context context) { Owner = context as Activity; }
        /// <summary>
        /// The theme is ignored in this stub; Android styles the dialog with it.
        /// </summary>
        public Dialog(Context context, int themeResId) : this(context) { }

        internal Activity Owner { get; }
        internal string Title { get; set; }
        internal string Message { get; set; }
        internal View View { get; set; }
        internal readonly List<(string text, int which, EventHandler<DialogClickEventArgs> handler)> Buttons =
            new List<(string, int, EventHandler<DialogClickEventArgs>)>();

        bool _cancelable = true;

        public bool IsShowing { get; private set; }

        public event EventHandler CancelEvent;

        public void SetTitle(string title) => Title = title;
        public void SetCancelable(bool flag) => _cancelable = flag;
        public void AddContentView(View view, ViewGroup.LayoutParams layoutParams) => View = view;

        public void Show()
        {
            IsShowing = true;
            Host.ShowDialog(this);
        }

        public void Dismiss()
        {
            IsShowing = false;
            Host.DismissDialog(this);
        }

        /// <summary>Back on the dialog: a cancelable one closes and raises CancelEvent; another stays.</summary>
        internal void Back()
        {
            if (!_cancelable)
                return;
            Dismiss();
            CancelEvent?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Presses one of the dialog's buttons: its handler runs, then the dialog closes.</summary>
        internal void Press(string text)
        {
            var button = Buttons.First(b => string.Equals(b.text, text, StringComparison.OrdinalIgnoreCase));
            Dismiss();
            button.handler?.Invoke(this, new DialogClickEventArgs(button.which));
        }
    }

    public class AlertDialog : Dialog
    {
        public AlertDialog(Context context) : base(context) { }

        public void SetMessage(string message) => Message = message;

        public class Builder : Java.Lang.Object
        {
            readonly AlertDialog _dialog;

            public Builder(Context context) { _dialog = new AlertDialog(context); }

            public Builder SetTitle(string title) { _dialog.Title = title; return this; }
            public Builder SetMessage(string message) { _dialog.Message = message; return this; }
            public Builder SetCancelable(bool cancelable) { _dialog.SetCancelable(cancelable); return this; }
            public Builder SetView(View view) { _dialog.View = view; return this; }

            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                _dialog.Buttons.Add((text, -1, handler));
                return this;
            }

            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                _dialog.Buttons.Add((text, -2, handler));
                return this;
            }

            public AlertDialog Create() => _dialog;

            public AlertDialog Show()
            {
                _dialog.Show();
                return _dialog;
            }
        }
    }

    public class ProgressDialog : AlertDialog
    {
        public ProgressDialog(Context context) : base(context) { }
    }

    public class DialogFragment : Fragment
    {
        public virtual Dialog OnCreateDialog(Bundle savedInstanceState) => null;

        public bool ShowsDialog { get; set; } = true;

        /// <summary>
        /// Only creates and shows the dialog, ignoring the manager, the tag and ShowsDialog, unlike
        /// Android, which adds the fragment to the manager and runs its lifecycle.
        /// </summary>
        public void Show(FragmentManager manager, string tag) => OnCreateDialog(null)?.Show();
    }

    [Flags]
    public enum PendingIntentFlags
    {
        OneShot = 0x40000000,
        UpdateCurrent = 0x8000000,
        Immutable = 0x4000000,
        Mutable = 0x2000000
    }

    public class PendingIntent : Java.Lang.Object
    {
        internal enum Kind { Activity, Broadcast, Service }

        readonly Kind _kind;
        readonly int _requestCode;
        readonly PendingIntentFlags _flags;

        /// <summary>As on Android 12 and later (the app targets 34), one of Mutable and Immutable is required.</summary>
        PendingIntent(Kind kind, int requestCode, Intent intent, PendingIntentFlags flags)
        {
            if ((flags & (PendingIntentFlags.Mutable | PendingIntentFlags.Immutable)) == 0)
                throw new Java.Lang.IllegalArgumentException(Host.PackageName + ": Targeting S+ (version 31 and above) requires that one of FLAG_IMMUTABLE or FLAG_MUTABLE be specified when creating a PendingIntent.");
            _kind = kind;
            _requestCode = requestCode;
            Intent = intent;
            _flags = flags;
        }

        internal Intent Intent { get; }

        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) =>
            new PendingIntent(Kind.Activity, requestCode, intent, flags);

        public static PendingIntent GetBroadcast(Context context, int requestCode, Intent intent, PendingIntentFlags flags) =>
            new PendingIntent(Kind.Broadcast, requestCode, intent, flags);

        public static PendingIntent GetService(Context context, int requestCode, Intent intent, PendingIntentFlags flags) =>
            new PendingIntent(Kind.Service, requestCode, intent, flags);

        /// <summary>Starts the activity, delivers the broadcast or starts the service it stands for.</summary>
        public void Send() => Send(Application.Context, 0, null);

        /// <summary>As Send, with the extras of fillInIntent added to the intent sent (not to an immutable one, as on Android).</summary>
        public void Send(Context context, int code, Intent fillInIntent)
        {
            var intent = new Intent(Intent);
            if (fillInIntent != null && (_flags & PendingIntentFlags.Immutable) == 0)
                intent.FillIn(fillInIntent);
            switch (_kind)
            {
                case Kind.Activity: Host.StartActivity(context, intent); break;
                case Kind.Broadcast: Host.SendBroadcast(intent); break;
                case Kind.Service: Host.StartService(intent); break;
            }
        }

        /// <summary>The flags that tell two pending intents apart (UpdateCurrent only acts on creation).</summary>
        PendingIntentFlags KeyFlags => _flags & ~PendingIntentFlags.UpdateCurrent;

        public override bool Equals(object obj) =>
            obj is PendingIntent other && other._kind == _kind && other._requestCode == _requestCode && other.KeyFlags == KeyFlags
            && other.Intent.FilterEquals(Intent);

        public override int GetHashCode() => HashCode.Combine(_kind, _requestCode, KeyFlags, Intent.FilterHash());

        public override string ToString() => _kind + " " + Intent;
    }

    public enum AlarmType
    {
        RtcWakeup = 0
    }

    public class AlarmManager : Java.Lang.Object
    {
        /// <summary>
        /// The alarm type is ignored in this stub; Android uses it to choose the clock and whether
        /// the device wakes.
        /// </summary>
        public void Set(AlarmType type, long triggerAtMillis, PendingIntent operation) => Host.SetAlarm(triggerAtMillis, operation);
        public void Cancel(PendingIntent operation) => Host.CancelAlarm(operation);
    }

    public class Notification : Java.Lang.Object
    {
        internal string Title, Text;
        internal int SmallIcon;
        internal PendingIntent ContentIntent;
    }

    public class NotificationManager : Java.Lang.Object
    {
        public void Notify(int id, Notification notification) => Host.Notify(id, notification);
    }

    public class ActivityManager : Java.Lang.Object
    {
        public class MemoryInfo : Java.Lang.Object
        {
            public long AvailMem { get; internal set; }
        }

        /// <summary>
        /// Reports memory available to this .NET process, unlike Android, which reports memory
        /// available on the whole device.
        /// </summary>
        public void GetMemoryInfo(MemoryInfo outInfo) => outInfo.AvailMem = GC.GetGCMemoryInfo().TotalAvailableMemoryBytes;
    }

    /// <summary>
    /// Has no lifecycle methods in this stub, unlike Android's Service, which has OnCreate,
    /// OnStartCommand, OnBind and OnDestroy.
    /// </summary>
    public class Service : ContextWrapper
    {
    }

    public abstract class IntentService : Service
    {
        protected abstract void OnHandleIntent(Intent intent);
        internal void Handle(Intent intent) => OnHandleIntent(intent);
    }
}
