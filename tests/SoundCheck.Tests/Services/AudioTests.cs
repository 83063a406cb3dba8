/*
 * Tests FMODAudioPlayer's handle-based control of sounds and channels, and LevelMetering fed with
 * microphone input set on the device host. Reflection reads the player's private "channels" map
 * (handle to FMOD.Channel) and its "channel" tone field, so the tests can check FMOD's own playing
 * and paused state instead of the player's view of it. Each test calls Initialize before loading
 * or playing anything.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using SoundCheckAudio;
using SoundCheckAudio.AudioMetering;
using StandIn;
using Xunit;

namespace SoundCheck.Tests.Services
{
    [Collection("device")]
    public class AudioTests
    {
        /// <summary>
        /// Indexing the dictionary throws KeyNotFoundException for a handle the player has not
        /// stored.
        /// </summary>
        static FMOD.Channel ChannelOf(FMODAudioPlayer player, uint handle) =>
            ((Dictionary<uint, FMOD.Channel>)typeof(FMODAudioPlayer).GetField("channels", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(player))[handle];

        static (bool playing, bool paused) StateOf(FMOD.Channel channel)
        {
            bool playing = false, paused = false;
            // FMOD returns the state through ref parameters; the result codes are ignored here.
            channel.isPlaying(ref playing);
            channel.getPaused(ref paused);
            return (playing, paused);
        }

        [Fact]
        public void LoadedSoundPlaysPausesResumesAndStops()
        {
            var player = new FMODAudioPlayer();
            player.Initialize();

            var channel = player.Play(player.LoadSound(AppRun.Wav(0.5, 0.73)));
            player.SystemUpdate();
            // The 0.73 s sound is reported as 730 ms at volume 1 and pan 0.
            Assert.Contains("sound: 730 ms, volume 1, pan 0", Device.Reports);

            player.Pause(channel);
            // The wait is longer than the 730 ms sound, so the channel can only still count as
            // playing because it is paused.
            Thread.Sleep(900);
            Assert.Equal((true, true), StateOf(ChannelOf(player, channel)));
            player.Unpause(channel);
            Assert.Equal((true, false), StateOf(ChannelOf(player, channel)));
            player.Stop(channel);
            Assert.Equal((false, false), StateOf(ChannelOf(player, channel)));
        }

        [Fact]
        public void FinishedChannelCountsAsStopped()
        {
            var player = new FMODAudioPlayer();
            player.Initialize();
            var channel = player.Play(player.LoadSound(AppRun.Wav(0.5, 0.05)));
            // The 50 ms sound has finished by now. Pausing, resuming and stopping its channel must
            // not throw, and the channel must read as stopped.
            Thread.Sleep(200);

            player.Pause(channel);
            player.Unpause(channel);
            player.Stop(channel);
            Assert.Equal((false, false), StateOf(ChannelOf(player, channel)));
        }

        [Fact]
        public void ToneSoundsForItsWholeDuration()
        {
            var player = new FMODAudioPlayer();
            player.Initialize();
            player.PlayTone(1000f, 1, 1000, 0, 0.5f, 0f);
            var tone = (FMOD.Channel)typeof(FMODAudioPlayer).GetField("channel", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(player);

            // Sampling 750 ms after the start checks that the tone is still sounding at that
            // point.
            Thread.Sleep(750);
            var wave = new float[64];
            tone.getWaveData(wave, wave.Length, 0);
            player.stopTone();
            Assert.True(wave.Max(x => Math.Abs(x)) > 0.5f);
        }

        [Fact]
        public void UnknownSoundOrChannelHandlesAreRefused()
        {
            var player = new FMODAudioPlayer();
            player.Initialize();
            var sound = player.LoadSound(AppRun.Wav(0.5, 0.2));
            var channel = player.Play(sound);

            // A handle that was never issued is refused, and a sound handle is not accepted where
            // a channel handle is expected.
            Assert.Throws<ArgumentException>(() => player.Play(sound + 1));
            Assert.Throws<ArgumentException>(() => player.Pause(sound));
            Assert.Throws<ArgumentException>(() => player.Unpause(channel + 1));
            Assert.Throws<ArgumentException>(() => player.Stop(channel + 1));
        }

        [Fact]
        public void MeteringFollowsTheMicrophoneLevelAtItsRateUntilStopped()
        {
            Device.Set("mic", AppRun.Wav(1.0));
            var ticks = 0;
            // The callback counts ticks with Interlocked because it runs on other threads.
            var meter = new LevelMetering(100, (s, e) => Interlocked.Increment(ref ticks));

            meter.StartMetering();
            Assert.True(meter.IsMetering());
            Assert.InRange(meter.GetPeakLeveldBFS(), -0.5f, 0.1f);
            Assert.InRange(meter.GetRMSLeveldBFS(), -3.5f, -2.5f);
            // A tenth of the input level is 20·log10(0.1) = -20 dB, so RMS moves from about -3 to
            // about -23 dBFS.
            Device.Set("mic", AppRun.Wav(0.1));
            Thread.Sleep(200);
            Assert.InRange(meter.GetRMSLeveldBFS(), -23.5f, -22.5f);

            // The count is reset after the level checks, so only a clean second is measured.
            Interlocked.Exchange(ref ticks, 0);
            Thread.Sleep(1000);
            Assert.InRange(Volatile.Read(ref ticks), 5, 11);

            meter.StopMetering();
            Assert.False(meter.IsMetering());
            // A tick already handed to the thread pool when the timer stopped may still land.
            Thread.Sleep(150);
            // Once the late tick has had time to land, the count must no longer change.
            var stoppedAt = Volatile.Read(ref ticks);
            Thread.Sleep(300);
            Assert.Equal(stoppedAt, Volatile.Read(ref ticks));
            // The microphone input is reset so later device tests get no signal.
            Device.Set("mic", "none");
        }
    }
}
