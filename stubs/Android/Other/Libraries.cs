// Stand-ins for the libraries the app ships with on Android: Xamarin.Essentials (platform
// hooks, email composer, cache folder), Calligraphy (font wrapper), TinyIoC (the service
// container) and Mono.Data.Sqlite's SetConfig, handed on to SQLitePCLRaw.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using StandIn;

namespace Xamarin.Essentials
{
    public static class Platform
    {
        public static void Init(Activity activity, Bundle bundle) { }
        public static void OnResume(Activity activity) { }
        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults) { }
    }

    public class FeatureNotSupportedException : Exception { }

    public class EmailAttachment
    {
        public EmailAttachment(string fullPath) { FullPath = fullPath; }
        public string FullPath { get; }
    }

    public class EmailMessage
    {
        public string Subject { get; set; }
        public string Body { get; set; }
        public List<string> To { get; set; } = new List<string>();
        public List<EmailAttachment> Attachments { get; set; } = new List<EmailAttachment>();
    }

    /// <summary>Hands the message to the device's email app, which shows it.</summary>
    public static class Email
    {
        public static Task ComposeAsync(EmailMessage message)
        {
            Device.Report("email", "subject: " + message.Subject
                + " | to: " + string.Join(", ", message.To ?? new List<string>())
                + " | body: " + message.Body
                + " | attachments: " + string.Join(", ", message.Attachments.Select(a => a.FullPath)));
            // Completes at once and never throws FeatureNotSupportedException, which
            // Xamarin.Essentials throws when the device has no email app.
            return Task.CompletedTask;
        }
    }

    public static class FileSystem
    {
        public static string CacheDirectory => Device.CacheDir;
    }
}

namespace UK.CO.Chrisjenx.Calligraphy
{
    public static class CalligraphyConfig
    {
        /// <summary>
        /// Sets no default font in this stub, so views keep their own typeface; Calligraphy makes
        /// the given font the default.
        /// </summary>
        public static void InitDefault(string defaultFontAssetPath, int fontAttrId) { }
    }

    public class CalligraphyContextWrapper : ContextWrapper
    {
        public CalligraphyContextWrapper(Context @base) : base(@base) { }
    }
}

namespace TinyIoC
{
    public class NamedParameterOverloads : Dictionary<string, object> { }

    /// <summary>Registrations by type: an instance, or a factory run on each resolve.</summary>
    public class TinyIoCContainer
    {
        readonly Dictionary<Type, Func<object>> _registrations = new Dictionary<Type, Func<object>>();

        public static TinyIoCContainer Current { get; } = new TinyIoCContainer();

        public void Register<RegisterType>(RegisterType instance) where RegisterType : class
        {
            lock (_registrations)
                _registrations[typeof(RegisterType)] = () => instance;
        }

        public void Register<RegisterType>(Func<TinyIoCContainer, NamedParameterOverloads, RegisterType> factory) where RegisterType : class
        {
            lock (_registrations)
                _registrations[typeof(RegisterType)] = () => factory(this, new NamedParameterOverloads());
        }

        /// <summary>
        /// Only registered types resolve here; TinyIoC also builds unregistered concrete classes,
        /// and its failure is a TinyIoCResolutionException.
        /// </summary>
        public ResolveType Resolve<ResolveType>() where ResolveType : class
        {
            Func<object> registration;
            lock (_registrations)
                if (!_registrations.TryGetValue(typeof(ResolveType), out registration))
                    throw new InvalidOperationException("Unable to resolve type: " + typeof(ResolveType).FullName);
            return (ResolveType)registration();
        }
    }
}

namespace Mono.Data.Sqlite
{
    public enum SQLiteConfig
    {
        SingleThread = 1,
        MultiThread = 2,
        Serialized = 3
    }

    public static class SqliteConnection
    {
        /// <summary>Sets SQLite's threading mode through SQLitePCLRaw's sqlite3_config.</summary>
        public static void SetConfig(SQLiteConfig config)
        {
            SQLitePCL.raw.SetProvider(new SQLitePCL.SQLite3Provider_e_sqlite3());
            SQLitePCL.raw.sqlite3_config((int)config);
        }
    }
}
