/*
 * Forwards analytics calls to the Java FlurryAgent class through raw JNI. The private constructor,
 * run once through the lazily created Instance, looks up the class handle and the static method
 * IDs for session start, session end and two logEvent overloads. Each public call invokes one of
 * those IDs inside ExceptionSafe. StartTestEventArgs is a plain event argument carrying whether
 * earbuds were selected.
 */
using System;
using Android.App;
using Android.Runtime;
using SoundCheckMono.Commmon.Messaging;

namespace SoundCheckMono.AndroidApp
{
    public class StartTestEventArgs : EventArgs
    {
        public StartTestEventArgs ()
        {
        }

        public bool EarbudsSelected{get;set;}
    }

    public class Flurry
    {
        private readonly IntPtr _flurryClass;
        private readonly IntPtr _flurryOnStartSession;
        private readonly IntPtr _flurryOnEndSession;
        private readonly IntPtr _flurryLogEvent;
        /// <summary>
        /// Both IDs name the Java method logEvent; the JNI signature strings select the
        /// one-argument overload and the Map overload.
        /// </summary>
        private readonly IntPtr _flurryLogEventMap;
         
        public string ApiKey = "YOUR_FLURRY_API_KEY";

        private static Flurry instance;
        private Flurry ()
        {
            _flurryClass = JNIEnv.FindClass ("com/flurry/android/FlurryAgent");
            _flurryOnStartSession = JNIEnv.GetStaticMethodID (_flurryClass, "onStartSession", "(Landroid/content/Context;Ljava/lang/String;)V");
            _flurryOnEndSession = JNIEnv.GetStaticMethodID (_flurryClass, "onEndSession", "(Landroid/content/Context;)V");
            _flurryLogEvent = JNIEnv.GetStaticMethodID(_flurryClass, "logEvent", "(Ljava/lang/String;)V");
            _flurryLogEventMap = JNIEnv.GetStaticMethodID(_flurryClass, "logEvent", "(Ljava/lang/String;Ljava/util/Map;)V");
        }

        /// <summary>
        /// Built on first access, so the JNI lookups happen then rather than at startup.
        /// </summary>
        public static Flurry Instance
        {
            get {
                if (instance == null) {
                    instance = new Flurry ();
                }
                return instance;
            }
        }

        /// <summary>
        /// Logs the message's ToString as the event name and ignores sender and args.
        /// </summary>
        public void MessageHandler(Message message, object sender, object args)
        {
            ExceptionSafe(() => 
                JNIEnv.CallStaticVoidMethod(_flurryClass, _flurryLogEvent, new JValue(new Java.Lang.String(message.ToString())))
            );
        }

        public void LogEvent(string eventName)
        {
            ExceptionSafe(() =>
                JNIEnv.CallStaticVoidMethod(_flurryClass, _flurryLogEvent, new JValue(new Java.Lang.String(eventName)))
            );
        }

        public void LogEvent(string eventName, JavaDictionary parameters) 
        {
            var actualParams = new JavaDictionary(parameters);

            ExceptionSafe(() =>
                JNIEnv.CallStaticVoidMethod(_flurryClass, _flurryLogEventMap,
                           new JValue(new Java.Lang.String(eventName)),
                           new JValue(actualParams))
            );
        }

        public void OnStartActivity(Activity activity)
        {
            ExceptionSafe(() =>
                JNIEnv.CallStaticVoidMethod(_flurryClass, _flurryOnStartSession, 
                           new JValue(activity), new JValue(new Java.Lang.String(ApiKey)))
            );
        }

        public void OnStopActivity(Activity activity)
        {
            ExceptionSafe(() =>
                JNIEnv.CallStaticVoidMethod(_flurryClass, _flurryOnEndSession, new JValue(activity))
            );
        }

        /// <summary>
        /// Runs the JNI call and swallows every exception except ThreadAbortException, so callers
        /// get no signal that logging failed.
        /// </summary>
        private static void ExceptionSafe(Action action)
        {
            try
            {
                action();
            }
            catch (System.Threading.ThreadAbortException)
            {
                // This exception is not our responsibility
                throw;
            }
            catch (Exception)
            {
                // Don't allow flurry failures to crash the app
            }
        }
    }
}
