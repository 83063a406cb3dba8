namespace SoundCheckMono.AndroidApp
{
    using System;
    using Android.App;
    using Android.Content;
    using Android.OS;
    using AndroidX.Core.App;

    /// <summary>
    /// Posts the loud-exposure reminder; tapping it opens MainActivity on its results tab.
    /// </summary>
    [BroadcastReceiver]
    public class NoiseExposureAlertReceiver : BroadcastReceiver
    {
        public override void OnReceive(Context context, Intent intent)
        {
            Intent resultActivityIntent = new Intent(Application.Context, typeof(MainActivity));
            resultActivityIntent.PutExtra(Utils.ResultsTabKey, true);
            resultActivityIntent.SetFlags(ActivityFlags.ClearTop);

            PendingIntent pendingIntent = PendingIntent.GetActivity(Application.Context, 0, resultActivityIntent,
                                                                    PendingIntentFlags.UpdateCurrent | PendingIntentFlags.Immutable);

            // A fixed id means a new reminder replaces the one still showing instead of adding
            // another.
            const int notificationId = 1;
            Notification notification = new NotificationCompat.Builder(Application.Context)
                                                        .SetContentTitle(context.GetString(Resource.String.TESTRESULTS_LOUD_NOTIFICATION_TITLE))
                                                        .SetSmallIcon(Resource.Drawable.test_noise_check_red_circle)
                                                        .SetContentText(context.GetString(Resource.String.TESTRESULTS_LOUD_NOTIFICATION_SUMMARY))
                                                        .SetContentIntent(pendingIntent)                                        
                                                        .Build();
            NotificationManager notificationManager = Application.Context.GetSystemService(Context.NotificationService) as NotificationManager;
            notificationManager.Notify(notificationId, notification);
        }

        /// <summary>
        /// Cancel only matches the PendingIntent when it matches the one SetAlarm used, so both
        /// have to target this receiver with request code 0 and the same flags.
        /// </summary>
        public static void CancelAlarm(Context context)
        {
            Intent intent = new Intent(context, typeof(NoiseExposureAlertReceiver));
            PendingIntent sender = PendingIntent.GetBroadcast(context, 0, intent, PendingIntentFlags.OneShot | PendingIntentFlags.Immutable);
            AlarmManager manager = context.GetSystemService(Context.AlarmService) as AlarmManager;
            manager.Cancel(sender);
        }

        /// <summary>
        /// Schedules a single wake-up alarm for 08:00 local time tomorrow; it does not repeat, so
        /// it has to be set again to fire on later days.
        /// </summary>
        public static void SetAlarm(Context context)
        {
            // See https://stackoverflow.com/questions/37939291/android-repetitive-notification-at-given-time-of-day for a better way to set at a specific time daily
            DateTime tomorrow = DateTime.Now.AddDays(1);
            long triggerAtMillis = ToEpochMilliseconds(new DateTime(tomorrow.Year, tomorrow.Month, tomorrow.Day, 8, 0, 0));

            AlarmManager alarmManager = context.GetSystemService(Context.AlarmService) as AlarmManager;

            Intent intent = new Intent(context, typeof(NoiseExposureAlertReceiver));
            // OneShot lets the PendingIntent be used only once. Android 12 and later also need a
            // mutability flag.
            PendingIntent pendingIntent = PendingIntent.GetBroadcast(context, 0, intent, PendingIntentFlags.OneShot | PendingIntentFlags.Immutable);

            alarmManager.Set(AlarmType.RtcWakeup, triggerAtMillis, pendingIntent);            
        }

        /// <summary>
        /// Turns a local DateTime into epoch milliseconds for AlarmManager: the current Calendar
        /// time plus the gap, e.g. a gap of 14h from 18:00 gives 08:00 tomorrow.
        /// </summary>
        private static long ToEpochMilliseconds(DateTime next)
        {
            DateTime current = DateTime.Now;
            TimeSpan timeDiff = next - current;
            long time = SystemClock.ElapsedRealtime();
            
            using (Java.Util.Calendar c = Java.Util.Calendar.GetInstance(Java.Util.TimeZone.Default))
            {
                // The int cast overflows for gaps beyond about 24.8 days; a one-day gap is about
                // 86,400,000 ms and fits. Rounded up, since the Calendar was made after current.
                c.Add(Java.Util.CalendarField.Millisecond, (int)Math.Ceiling(timeDiff.TotalMilliseconds));
                return c.TimeInMillis;
            }
        }
    }
}
