// Stand-in for the Android system that runs the app: it starts the application and its launcher
// activity as Android does, keeps the activity stack and runs lifecycles on the main thread,
// delivers broadcasts, starts intent services, and keeps dialogs, notifications and alarms.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Android.App;
using Android.Content;

namespace StandIn
{
    public static class Host
    {
        public const string PackageName = "soundcheckmono.androidapp";

        static readonly List<ActivityRecord> _stack = new List<ActivityRecord>();
        static readonly List<(BroadcastReceiver receiver, IntentFilter filter)> _receivers = new List<(BroadcastReceiver, IntentFilter)>();
        static readonly List<Dialog> _dialogs = new List<Dialog>();
        static readonly SortedDictionary<int, Notification> _notifications = new SortedDictionary<int, Notification>();
        static readonly List<(long time, PendingIntent operation)> _alarms = new List<(long, PendingIntent)>();
        static readonly Dictionary<string, Java.Lang.Object> _services = new Dictionary<string, Java.Lang.Object>();

        public static Application Application { get; private set; }

        /// <summary>Activities from the bottom of the stack to the top.</summary>
        public static IReadOnlyList<ActivityRecord> Activities => _stack.ToList();

        public static ActivityRecord Top => _stack.LastOrDefault();

        /// <summary>True from leaving the app (Home, or an intent opened outside it) until Return.</summary>
        public static bool InBackground { get; private set; }

        /// <summary>
        /// Starts the app as Android does: builds the [Application] class through its
        /// (IntPtr, JniHandleOwnership) constructor, calls OnCreate, then starts the
        /// [Activity(MainLauncher = true)] activity. Returns when the main thread is idle.
        /// </summary>
        public static void Launch(Assembly app)
        {
            Device.App = app;
            InBackground = false;
            var appType = app.GetTypes().Single(t => t.GetCustomAttribute<ApplicationAttribute>() != null);
            var launcher = app.GetTypes().Single(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            Device.Main.Run(() =>
            {
                Application = (Application)Activator.CreateInstance(appType, IntPtr.Zero, Android.Runtime.JniHandleOwnership.DoNotTransfer);
                Application.Context = Application;
                Application.OnCreate();
            });
            StartActivity(Application, new Intent(Application, launcher));
            Device.Main.WaitIdle();
        }

        /// <summary>Closes the app, as when its process ends: activities, receivers, dialogs, notifications and alarms go.</summary>
        public static void Shutdown()
        {
            // Every activity is destroyed with its full callbacks here, whereas on Android a
            // process that is killed gets no lifecycle calls at all.
            Device.Main.WaitIdle();
            Device.Main.Run(() =>
            {
                foreach (var record in Enumerable.Reverse(_stack.ToList()))
                    Destroy(record);
            });
            lock (_receivers) _receivers.Clear();
            lock (_dialogs) _dialogs.Clear();
            lock (_notifications) _notifications.Clear();
            lock (_alarms) _alarms.Clear();
            lock (_services) _services.Clear();
        }

        public static Java.Lang.Object GetSystemService(string name, Context context)
        {
            if (name == Context.LayoutInflaterService)
                return new Android.Views.LayoutInflater(context);
            lock (_services)
            {
                if (!_services.TryGetValue(name, out var service))
                {
                    service = name switch
                    {
                        Context.AudioService => new Android.Media.AudioManager(),
                        Context.LocationService => new Android.Locations.LocationManager(),
                        Context.NotificationService => new NotificationManager(),
                        Context.AlarmService => new AlarmManager(),
                        Context.ConnectivityService => new Android.Net.ConnectivityManager(),
                        Context.ActivityService => new ActivityManager(),
                        "window" => new Android.Views.WindowManager(),
                        _ => null
                    };
                    _services[name] = service;
                }
                return service;
            }
        }

        public static void StartActivity(Context from, Intent intent) => Device.Main.Post(() => Start(intent));

        static void Start(Intent intent)
        {
            var type = intent.Component;
            // Any intent without an activity class counts as leaving the app; Android would first
            // match an implicit intent against the app's own intent filters.
            if (type == null || !typeof(Activity).IsAssignableFrom(type))
            {
                Device.Report("intent", "opened outside the app: " + intent);
                Leave();
                return;
            }
            InBackground = false;
            var previous = Top;
            if (intent.Flags.HasFlag(ActivityFlags.ClearTop))
            {
                var existing = _stack.FindLastIndex(r => r.Activity.GetType() == type);
                if (existing >= 0)
                {
                    foreach (var record in _stack.Skip(existing).Reverse().ToList())
                        Destroy(record);
                    previous = Top;
                }
            }
            if (previous != null)
                Pause(previous);

            var activity = (Activity)Activator.CreateInstance(type);
            activity.Intent = intent;
            activity.Attach(Application);
            var created = activity.Record;
            created.Theme = (type.GetCustomAttribute<ActivityAttribute>()?.Theme
                ?? Application.GetType().GetCustomAttribute<ApplicationAttribute>()?.Theme)?.Replace("@style/", string.Empty);
            _stack.Add(created);
            activity.PerformCreate();
            foreach (var stack in created.Stacks)
                stack.ExecutePending();
            if (created.Finishing)
                return;
            activity.PerformStart();
            Resume(created);

            if (previous != null && !previous.Destroyed)
            {
                var noHistory = previous.Activity.GetType().GetCustomAttribute<ActivityAttribute>()?.NoHistory == true
                    || (previous.Activity.Intent?.Flags.HasFlag(ActivityFlags.NoHistory) ?? false);
                if (noHistory)
                    Destroy(previous);
                else
                    previous.Activity.PerformStop();
            }
        }

        public static void Finish(Activity activity)
        {
            activity.Record.Finishing = true;
            Device.Main.Post(() =>
            {
                var record = activity.Record;
                if (record.Destroyed)
                    return;
                var wasTop = record == Top;
                Destroy(record);
                if (wasTop && Top != null && !Top.Resumed)
                {
                    Top.Activity.PerformStart();
                    Resume(Top);
                }
            });
        }

        /// <summary>Leaves the app, as Home or another app's screen does: the top activity and its fragments pause.</summary>
        public static void Leave()
        {
            if (InBackground || Top == null)
                return;
            InBackground = true;
            // Only the pause step runs; on Android, Home also stops the activity once it is
            // hidden.
            Pause(Top);
            // As on Android, the app's UI is now hidden: its fragments hear of it.
            foreach (var fragment in _stack.SelectMany(r => r.Fragments).OfType<Fragment>())
                fragment.OnTrimMemory(TrimMemory.UiHidden);
            Device.Report("app", "in the background");
        }

        /// <summary>Comes back to the app: the top activity and its fragments resume.</summary>
        public static void Return()
        {
            if (!InBackground)
                throw new InvalidOperationException("the app is not in the background");
            InBackground = false;
            // The activity is only resumed, with no restart or start call before it; Android calls
            // onRestart and onStart first when a stopped activity comes back.
            if (Top != null && !Top.Resumed)
                Resume(Top);
        }

        static void Resume(ActivityRecord record)
        {
            record.Resumed = true;
            record.Activity.PerformResume();
            foreach (var stack in record.Stacks)
                stack.DispatchResume();
            record.InvalidateMenu();
        }

        static void Pause(ActivityRecord record)
        {
            if (!record.Resumed)
                return;
            record.Resumed = false;
            foreach (var stack in record.Stacks)
                stack.DispatchPause();
            record.Activity.PerformPause();
        }

        static void Destroy(ActivityRecord record)
        {
            record.Finishing = true;
            Pause(record);
            record.Activity.PerformStop();
            foreach (var stack in record.Stacks)
                stack.DispatchDestroy();
            record.Activity.PerformDestroy();
            record.Destroyed = true;
            _stack.Remove(record);
            lock (_dialogs)
                _dialogs.RemoveAll(d => d.Owner == record.Activity);
        }

        public static void RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
        {
            lock (_receivers)
                _receivers.Add((receiver, filter));
        }

        /// <summary>Delivers a broadcast on the main thread: to its receiver class, or to the registered receivers it matches.</summary>
        public static void SendBroadcast(Intent intent)
        {
            List<BroadcastReceiver> targets;
            if (intent.Component != null)
                targets = new List<BroadcastReceiver> { (BroadcastReceiver)Activator.CreateInstance(intent.Component) };
            else if (intent.Package != null && intent.Package != PackageName)
                targets = new List<BroadcastReceiver>();
            else
                lock (_receivers)
                    targets = _receivers.Where(r => r.filter.Matches(intent)).Select(r => r.receiver).ToList();
            foreach (var receiver in targets)
                Device.Main.Post(() => receiver.OnReceive(Application.Context, intent));
        }

        /// <summary>Starts an IntentService: its OnHandleIntent runs on a worker thread.</summary>
        public static void StartService(Intent intent)
        {
            // Each call builds a new service instance and runs on the thread pool, so two intents
            // can be handled at once; an Android IntentService queues its intents on one worker
            // thread and handles them in turn.
            var service = (IntentService)Activator.CreateInstance(intent.Component);
            service.Attach(Application);
            Task.Run(() =>
            {
                try { service.Handle(intent); }
                catch (Exception e)
                {
                    // A crash in the handler is recorded and the app keeps running; on Android an
                    // uncaught exception there ends the process.
                    lock (Device.Main.Errors)
                        Device.Main.Errors.Add(e);
                    Console.Error.WriteLine("FATAL EXCEPTION: IntentService\n" + e);
                }
            });
        }

        public static void RequestPermissions(Activity activity, string[] permissions, int requestCode)
        {
            // No permission dialog appears: every permission in the request gets the same answer,
            // taken from the device settings.
            var granted = Device.Settings.PermissionGranted;
            Device.Report("permission", string.Join(", ", permissions) + (granted ? " granted" : Device.Settings.PermissionRationale ? " denied" : " refused"));
            var results = permissions.Select(_ => granted ? Android.Content.PM.Permission.Granted : Android.Content.PM.Permission.Denied).ToArray();
            Device.Main.Post(() => activity.OnRequestPermissionsResult(requestCode, permissions, results));
        }

        internal static void ShowDialog(Dialog dialog)
        {
            lock (_dialogs)
            {
                _dialogs.Remove(dialog);
                _dialogs.Add(dialog);
            }
        }

        internal static void DismissDialog(Dialog dialog)
        {
            lock (_dialogs)
                _dialogs.Remove(dialog);
        }

        /// <summary>The dialog on top of the screen, if any.</summary>
        public static Dialog TopDialog
        {
            get
            {
                lock (_dialogs)
                    return _dialogs.LastOrDefault(d => d.Owner == null || d.Owner == Top?.Activity);
            }
        }

        internal static void Notify(int id, Notification notification)
        {
            lock (_notifications)
                _notifications[id] = notification;
            Device.Report("notification", id + ": " + notification.Title + " - " + notification.Text);
        }

        public static IReadOnlyDictionary<int, Notification> Notifications
        {
            get { lock (_notifications) return new Dictionary<int, Notification>(_notifications); }
        }

        /// <summary>Opens a notification, as tapping it does: its content intent is sent.</summary>
        public static void OpenNotification(int id)
        {
            Notification notification;
            lock (_notifications)
            {
                notification = _notifications[id];
                // The notification is always removed when opened; Android removes it only when it
                // was built with auto-cancel.
                _notifications.Remove(id);
            }
            notification.ContentIntent?.Send();
        }

        /// <summary>
        /// Nothing fires when the time comes; alarms go off only when FireAlarms is called, and
        /// then all of them at once whatever their times, unlike Android's AlarmManager.
        /// </summary>
        internal static void SetAlarm(long time, PendingIntent operation)
        {
            lock (_alarms)
            {
                _alarms.RemoveAll(a => a.operation.Equals(operation));
                _alarms.Add((time, operation));
            }
            Device.Report("alarm", "set for " + DateTimeOffset.FromUnixTimeMilliseconds(time).LocalDateTime.ToString("yyyy-MM-dd HH:mm") + ": " + operation);
        }

        internal static void CancelAlarm(PendingIntent operation)
        {
            lock (_alarms)
                if (_alarms.RemoveAll(a => a.operation.Equals(operation)) > 0)
                    Device.Report("alarm", "cancelled: " + operation);
        }

        public static IReadOnlyList<(long time, PendingIntent operation)> Alarms
        {
            get { lock (_alarms) return _alarms.ToList(); }
        }

        /// <summary>Fires every pending alarm now.</summary>
        public static void FireAlarms()
        {
            List<(long, PendingIntent operation)> due;
            lock (_alarms)
            {
                due = _alarms.ToList();
                _alarms.Clear();
            }
            foreach (var alarm in due)
                alarm.operation.Send();
        }
    }
}
