// Stand-in for an Android device: its settings, its main (UI) thread, its microphone and the
// events it reports (toasts, notifications, alarms, emails, sounds, intents opened outside the
// app). The Android, FMOD and Play services stand-ins read and report through this class.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace StandIn
{
    public static class Device
    {
        static Device()
        {
            Settings = DeviceSettings.FromEnvironment();
        }

        public static DeviceSettings Settings { get; private set; }

        /// <summary>The app under test: its assembly holds the Resource class and the activities.</summary>
        public static System.Reflection.Assembly App { get; set; }

        /// <summary>Folder of the app's Resources/ and Assets/ (the build output by default).</summary>
        public static string AppFolder { get; set; } = AppContext.BaseDirectory;

        public static Looper Main { get; } = new Looper();

        static readonly List<string> _reports = new List<string>();

        /// <summary>Raised for each report, with its kind ("toast", "sound", ...) and text.</summary>
        public static event Action<string, string> Reported;

        public static void Report(string kind, string text)
        {
            lock (_reports)
                _reports.Add(kind + ": " + text);
            Reported?.Invoke(kind, text);
        }

        public static IReadOnlyList<string> Reports
        {
            get { lock (_reports) return _reports.ToArray(); }
        }

        /// <summary>Raised when a setting changes (its name), so location and activity stand-ins can react.</summary>
        public static event Action<string> SettingChanged;

        /// <summary>Applies one device setting by name, as the device's "set" command does.</summary>
        public static void Set(string name, string value)
        {
            Settings.Apply(name, value);
            if (name == "mic")
                Microphone.Load(Settings.Mic);
            SettingChanged?.Invoke(name);
        }

        /// <summary>Starts afresh: default settings (or the given ones) and no reports.</summary>
        public static void Reset(DeviceSettings settings = null)
        {
            Settings = settings ?? DeviceSettings.FromEnvironment();
            lock (_reports)
                _reports.Clear();
            Microphone.Load(Settings.Mic);
        }

        public static string FilesDir => Folder("files");
        public static string CacheDir => Folder("cache");
        public static string PrefsDir => Folder("shared_prefs");

        static string Folder(string name)
        {
            var path = Path.Combine(Settings.DataFolder, name);
            Directory.CreateDirectory(path);
            return path;
        }
    }

    /// <summary>
    /// What the device is and where it is. Each can be given at start as an environment variable
    /// DEVICE_NAME (DEVICE_MIC, DEVICE_LOCATION, ...) or changed with Device.Set.
    /// </summary>
    public class DeviceSettings
    {
        public string DataFolder = Path.Combine(Path.GetTempPath(), "soundcheck-device");
        /// <summary>WAV file the microphone hears, looped; none means silence.</summary>
        public string Mic;
        /// <summary>Device location, null when no fix is known.</summary>
        public double? Latitude, Longitude;
        public bool Gps = true;
        public string Model = "Pixel 7";
        public string Manufacturer = "Google";
        public bool PermissionGranted = true;
        /// <summary>Refused but may be asked again ("denied"): the app is told to show its rationale.</summary>
        public bool PermissionRationale;
        /// <summary>Detected activity type (Play services codes) and its confidence.</summary>
        public int ActivityType = 3, ActivityConfidence = 100;
        public bool PlayServices = true;
        public int MusicVolume = 5;

        public static DeviceSettings FromEnvironment()
        {
            var s = new DeviceSettings();
            foreach (var name in new[] { "data", "mic", "location", "gps", "model", "manufacturer", "permission", "activity", "playservices", "volume" })
            {
                var value = Environment.GetEnvironmentVariable("DEVICE_" + name.ToUpperInvariant());
                if (value != null)
                    s.Apply(name, value);
            }
            return s;
        }

        public void Apply(string name, string value)
        {
            switch (name)
            {
                case "data": DataFolder = value; break;
                case "mic": Mic = string.IsNullOrEmpty(value) || value == "none" ? null : Path.GetFullPath(value); break;
                case "location":
                    if (string.IsNullOrEmpty(value) || value == "none")
                        Latitude = Longitude = null;
                    else
                    {
                        var parts = value.Split(',');
                        Latitude = double.Parse(parts[0], CultureInfo.InvariantCulture);
                        Longitude = double.Parse(parts[1], CultureInfo.InvariantCulture);
                    }
                    break;
                case "gps": Gps = IsOn(value); break;
                case "model": Model = value; break;
                case "manufacturer": Manufacturer = value; break;
                case "permission":
                    PermissionGranted = IsOn(value) || value == "granted";
                    PermissionRationale = value == "denied";
                    break;
                case "activity":
                    var act = value.Split(',');
                    ActivityType = int.Parse(act[0], CultureInfo.InvariantCulture);
                    ActivityConfidence = act.Length > 1 ? int.Parse(act[1], CultureInfo.InvariantCulture) : 100;
                    break;
                case "playservices": PlayServices = IsOn(value) || value == "available"; break;
                case "volume": MusicVolume = int.Parse(value, CultureInfo.InvariantCulture); break;
                default: throw new ArgumentException("unknown setting: " + name);
            }
        }

        static bool IsOn(string value) => value == "on" || value == "true" || value == "1" || value == "yes";
    }
}
