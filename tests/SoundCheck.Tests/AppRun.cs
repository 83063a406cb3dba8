using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using SoundCheckMono.AndroidApp;
using StandIn;
using Xunit;

namespace SoundCheck.Tests
{
    /// <summary>Tests that start the app share the one stand-in device, so they run one at a time.</summary>
    [CollectionDefinition("device", DisableParallelization = true)]
    public class DeviceCollection { }

    /// <summary>Starts the app on the stand-in device as the device program does, and watches it.</summary>
    public static class AppRun
    {
        /// <summary>Closes any running app, gives the device a fresh data folder and settings, and launches the app.</summary>
        public static void Start(Action<DeviceSettings> configure = null, string dataFolder = null)
        {
            Host.Shutdown();
            var settings = new DeviceSettings { DataFolder = dataFolder ?? NewFolder() };
            configure?.Invoke(settings);
            Device.Reset(settings);
            Device.Main.Errors.Clear();
            Host.Launch(typeof(GlobalApplication).Assembly);
        }

        public static string NewFolder() => Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "soundcheck-tests", Guid.NewGuid().ToString("N"))).FullName;

        public static ActivityRecord Top => Host.Top;

        /// <summary>Waits until the condition holds, checking on the main thread.</summary>
        public static void WaitFor(Func<bool> condition, string what, double seconds = 10)
        {
            var clock = Stopwatch.StartNew();
            while (!Device.Main.Run(condition))
            {
                if (clock.Elapsed.TotalSeconds > seconds)
                    Assert.Fail("timed out waiting for " + what + "\n" + Ui.Screen());
                Thread.Sleep(50);
            }
        }

        /// <summary>Waits until the screen shows the text.</summary>
        public static string WaitForScreen(string text, double seconds = 10)
        {
            var clock = Stopwatch.StartNew();
            string screen;
            while (!(screen = Ui.Screen()).Contains(text))
            {
                if (clock.Elapsed.TotalSeconds > seconds)
                    Assert.Fail("timed out waiting for \"" + text + "\" on the screen\n" + screen);
                Thread.Sleep(50);
            }
            return screen;
        }

        /// <summary>No exception reached the main thread (where the app would have crashed).</summary>
        public static void AssertNoCrash()
        {
            lock (Device.Main.Errors)
                Assert.True(Device.Main.Errors.Count == 0, string.Join("\n", Device.Main.Errors));
        }

        /// <summary>Writes a 16-bit mono WAV of a 1 kHz sine at the given amplitude (0..1) for the microphone.</summary>
        public static string Wav(double amplitude, double seconds = 1, int rate = 44100)
        {
            var path = Path.Combine(NewFolder(), "mic.wav");
            var samples = Enumerable.Range(0, (int)(seconds * rate))
                .Select(i => (short)(amplitude * short.MaxValue * Math.Sin(2 * Math.PI * 1000 * i / rate))).ToArray();
            using (var writer = new BinaryWriter(File.Create(path)))
            {
                writer.Write("RIFF".ToCharArray());
                writer.Write(36 + samples.Length * 2);
                writer.Write("WAVEfmt ".ToCharArray());
                writer.Write(16);
                writer.Write((short)1);
                writer.Write((short)1);
                writer.Write(rate);
                writer.Write(rate * 2);
                writer.Write((short)2);
                writer.Write((short)16);
                writer.Write("data".ToCharArray());
                writer.Write(samples.Length * 2);
                foreach (var sample in samples)
                    writer.Write(sample);
            }
            return path;
        }
    }
}
