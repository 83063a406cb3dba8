// Stand-in for android.media and android.locations: the microphone recorder, the music volume
// and the location providers answer from the stand-in device's settings and microphone input.
using System;
using StandIn;

namespace Android.Media
{
    public enum AudioSource { Mic = 1 }
    public enum OutputFormat { ThreeGpp = 1 }
    public enum AudioEncoder { AmrNb = 1 }
    public enum Stream { Music = 3 }

    [Flags]
    public enum VolumeNotificationFlags { None = 0 }

    /// <summary>Records nothing to file; MaxAmplitude reads the device microphone.</summary>
    public class MediaRecorder : Java.Lang.Object
    {
        long _lastRead = -1;
        int _input;

        /// <summary>
        /// These setters and Prepare ignore their arguments and never throw, unlike Android, whose
        /// MediaRecorder throws when called out of order.
        /// </summary>
        public void SetAudioSource(AudioSource source) { }
        public void SetOutputFormat(OutputFormat format) { }
        public void SetAudioEncoder(AudioEncoder encoder) { }
        public void SetOutputFile(string path) { }
        public void Prepare() { }
        public void Start()
        {
            _lastRead = Microphone.Position;
            _input = Microphone.Loads;
        }
        public void Stop() => _lastRead = -1;
        public void Release() => _lastRead = -1;

        /// <summary>The largest absolute 16-bit sample heard since the last read (0 when not recording).</summary>
        public int MaxAmplitude
        {
            get
            {
                if (_lastRead < 0)
                    return 0;
                if (_input != Microphone.Loads)
                {
                    _input = Microphone.Loads;
                    _lastRead = 0;
                }
                var now = Microphone.Position;
                var max = Microphone.MaxAbs(_lastRead, now);
                _lastRead = now;
                return max;
            }
        }
    }

    public class AudioManager : Java.Lang.Object
    {
        const int MaxMusicVolume = 15;

        /// <summary>
        /// Gives a fixed 15 for any stream, whereas on Android the maximum depends on the stream
        /// and device.
        /// </summary>
        public int GetStreamMaxVolume(Stream streamType) => MaxMusicVolume;
        public int GetStreamVolume(Stream streamType) => Device.Settings.MusicVolume;

        public void SetStreamVolume(Stream streamType, int index, VolumeNotificationFlags flags) =>
            Device.Settings.MusicVolume = Math.Max(0, Math.Min(MaxMusicVolume, index));
    }
}

namespace Android.Locations
{
    public class Location : Java.Lang.Object
    {
        public Location(string provider) { Provider = provider; }

        public string Provider { get; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public float Accuracy { get; set; }
        /// <summary>Milliseconds since the epoch (UTC).</summary>
        public long Time { get; set; }

        /// <summary>Where the device is now, as its settings say; null when it has no fix.</summary>
        public static Location Current(string provider)
        {
            var settings = Device.Settings;
            if (settings.Latitude == null)
                return null;
            return new Location(provider)
            {
                Latitude = settings.Latitude.Value,
                Longitude = settings.Longitude.Value,
                Accuracy = 10,
                Time = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds()
            };
        }
    }

    public class LocationManager : Java.Lang.Object
    {
        public const string GpsProvider = "gps";
        public const string NetworkProvider = "network";

        /// <summary>
        /// Any provider but gps counts as enabled, and the last known location is a fresh fix, not
        /// a cached one.
        /// </summary>
        public bool IsProviderEnabled(string provider) => provider != GpsProvider || Device.Settings.Gps;

        public Location GetLastKnownLocation(string provider) => IsProviderEnabled(provider) ? Location.Current(provider) : null;
    }
}
