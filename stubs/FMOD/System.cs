// FMOD stand-in: the sound engine. Sounds play on channels in real time (see Channel), update()
// calls back channels that reached their end, and recording fills a user sound from the device
// microphone (StandIn.Microphone). Each channel is reported to the device ("sound") once, when it
// is first seen playing after playSound.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using StandIn;

namespace FMOD
{
    public class System
    {
        const int OutputRate = 44100;

        static readonly Stopwatch Clock = Stopwatch.StartNew();
        static readonly List<PlayedSound> _played = new List<PlayedSound>();

        internal static long Now => Clock.ElapsedTicks;

        /// <summary>Every sound the device reported starting, in order (stand-in only, for tests).</summary>
        public static IReadOnlyList<PlayedSound> Played
        {
            get { lock (_played) return _played.ToArray(); }
        }

        /// <summary>Guards the state of this system's channels and recording.</summary>
        internal readonly object Gate = new object();
        readonly List<Channel> _channels = new List<Channel>();
        bool _initialized;
        int _maxChannels;
        int _lastChannelId;
        Recording _recording;

        sealed class Recording
        {
            public Sound Sound;
            public bool Loop;
            /// <summary>Microphone sample index (fractional) of the next frame to record.</summary>
            public double MicCursor;
            /// <summary>Frames recorded so far; the next goes to Written % Frames.</summary>
            public long Written;
            /// <summary>The microphone input being recorded (Microphone.Loads).</summary>
            public int Input;
        }

        internal System()
        {
        }

        public RESULT init(int maxchannels, INITFLAGS flags, IntPtr extradriverdata)
        {
            if (maxchannels <= 0)
                return RESULT.ERR_INVALID_PARAM;
            lock (Gate)
            {
                if (_initialized)
                    return RESULT.ERR_INITIALIZED;
                _initialized = true;
                _maxChannels = maxchannels;
            }
            return RESULT.OK;
        }

        public RESULT getSoftwareFormat(ref int samplerate, ref SOUND_FORMAT format, ref int numoutputchannels, ref int maxinputchannels, ref DSP_RESAMPLER resamplemethod, ref int bits)
        {
            samplerate = OutputRate;
            format = SOUND_FORMAT.PCM16;
            numoutputchannels = 2;
            maxinputchannels = 6;
            resamplemethod = DSP_RESAMPLER.LINEAR;
            bits = 16;
            return RESULT.OK;
        }

        /// <summary>Opens a WAV file.</summary>
        public RESULT createSound(string name, MODE mode, ref Sound sound)
        {
            if (!_initialized)
                return RESULT.ERR_UNINITIALIZED;
            if (name == null || (mode & (MODE.OPENUSER | MODE.OPENMEMORY)) != 0)
                return RESULT.ERR_INVALID_PARAM;
            RESULT result = Sound.FromFile(this, name, mode, out Sound created);
            if (result == RESULT.OK)
                sound = created;
            return result;
        }

        /// <summary>
        /// Opens a WAV file, or with OPENUSER (name null) makes a silent buffer of exinfo.length
        /// bytes of PCM16 at exinfo.defaultfrequency with exinfo.numchannels.
        /// </summary>
        public RESULT createSound(string name, MODE mode, ref CREATESOUNDEXINFO exinfo, ref Sound sound)
        {
            if (!_initialized)
                return RESULT.ERR_UNINITIALIZED;
            if (exinfo.cbsize != Marshal.SizeOf<CREATESOUNDEXINFO>() || (mode & MODE.OPENMEMORY) != 0)
                return RESULT.ERR_INVALID_PARAM;
            if ((mode & MODE.OPENUSER) == 0)
                return createSound(name, mode, ref sound);

            if (exinfo.format != SOUND_FORMAT.PCM16 || exinfo.numchannels < 1 || exinfo.defaultfrequency <= 0)
                return RESULT.ERR_FORMAT;
            long frames = exinfo.length / (2L * exinfo.numchannels);
            if (frames == 0)
                return RESULT.ERR_INVALID_PARAM;
            var data = new short[frames * exinfo.numchannels];
            sound = new Sound(this, data, exinfo.numchannels, exinfo.defaultfrequency, (mode & MODE.LOOP_NORMAL) != 0, true);
            return RESULT.OK;
        }

        /// <summary>Opens a WAV image in memory (OPENMEMORY); the array's length bounds the image.</summary>
        public RESULT createSound(byte[] data, MODE mode, ref CREATESOUNDEXINFO exinfo, ref Sound sound)
        {
            if (!_initialized)
                return RESULT.ERR_UNINITIALIZED;
            if (data == null || exinfo.cbsize != Marshal.SizeOf<CREATESOUNDEXINFO>() || (mode & MODE.OPENMEMORY) == 0 || (mode & MODE.OPENUSER) != 0)
                return RESULT.ERR_INVALID_PARAM;
            RESULT result = Sound.FromWav(this, data, mode, out Sound created);
            if (result == RESULT.OK)
                sound = created;
            return result;
        }

        /// <summary>
        /// Starts the sound on a new channel. When all init's channels are busy, the one playing
        /// longest is stopped to make room (it does not call back).
        /// </summary>
        public RESULT playSound(CHANNELINDEX channelid, Sound sound, bool paused, ref Channel channel)
        {
            if (!_initialized)
                return RESULT.ERR_UNINITIALIZED;
            if (sound == null || sound.Owner != this)
                return RESULT.ERR_INVALID_HANDLE;
            if (channelid != CHANNELINDEX.FREE)
                return RESULT.ERR_INVALID_PARAM;
            lock (Gate)
            {
                long now = Now;
                var busy = _channels.FindAll(c => c.Update(now));
                if (busy.Count >= _maxChannels)
                    busy[0].Stopped = true;
                _channels.RemoveAll(c => c.Stopped);
                var created = new Channel(this, ++_lastChannelId, sound, paused, now);
                _channels.Add(created);
                channel = created;
            }
            return RESULT.OK;
        }

        internal RESULT Release(Sound sound)
        {
            lock (Gate)
            {
                long now = Now;
                foreach (var channel in _channels)
                    if (channel.Sound == sound && channel.Update(now))
                        channel.Stopped = true;
            }
            return RESULT.OK;
        }

        /// <summary>
        /// Reports channels not reported yet, then calls back (END, once) each channel that reached
        /// its end since the last update and has a callback, on the calling thread.
        /// </summary>
        public RESULT update()
        {
            if (!_initialized)
                return RESULT.ERR_UNINITIALIZED;
            var starts = new List<(Channel, PlayedSound)>();
            var ends = new List<(Channel, CHANNEL_CALLBACK)>();
            lock (Gate)
            {
                long now = Now;
                RecordedInto(null, now);
                foreach (var channel in _channels)
                {
                    channel.Update(now);
                    var start = channel.TakeStart();
                    if (start != null)
                        starts.Add((channel, start));
                    if (channel.Ended && !channel.EndHandled)
                    {
                        channel.EndHandled = true;
                        if (channel.Callback != null)
                            ends.Add((channel, channel.Callback));
                    }
                }
                _channels.RemoveAll(c => c.Stopped || c.EndHandled);
            }

            foreach (var (channel, start) in starts)
                Announce(channel, start);
            ExceptionDispatchInfo failure = null;
            foreach (var (channel, callback) in ends)
            {
                try
                {
                    callback(new IntPtr(channel.Id), CHANNEL_CALLBACKTYPE.END, IntPtr.Zero, IntPtr.Zero);
                }
                catch (Exception e)
                {
                    failure ??= ExceptionDispatchInfo.Capture(e);
                }
            }
            failure?.Throw();
            return RESULT.OK;
        }

        /// <summary>Records the microphone into a user sound from now on, wrapping round it when loop is set.</summary>
        public RESULT recordStart(int id, Sound sound, bool loop)
        {
            if (!_initialized)
                return RESULT.ERR_UNINITIALIZED;
            if (id != 0)
                return RESULT.ERR_INVALID_PARAM;
            if (sound == null || sound.Owner != this)
                return RESULT.ERR_INVALID_HANDLE;
            if (!sound.User)
                return RESULT.ERR_INVALID_PARAM;
            lock (Gate)
                _recording = new Recording { Sound = sound, Loop = loop, MicCursor = Microphone.Position, Input = Microphone.Loads };
            return RESULT.OK;
        }

        public RESULT recordStop(int id)
        {
            if (!_initialized)
                return RESULT.ERR_UNINITIALIZED;
            if (id != 0)
                return RESULT.ERR_INVALID_PARAM;
            lock (Gate)
            {
                RecordedInto(null, Now);
                _recording = null;
            }
            return RESULT.OK;
        }

        public RESULT isRecording(int id, ref bool recording)
        {
            if (!_initialized)
                return RESULT.ERR_UNINITIALIZED;
            if (id != 0)
                return RESULT.ERR_INVALID_PARAM;
            lock (Gate)
            {
                RecordedInto(null, Now);
                recording = _recording != null;
            }
            return RESULT.OK;
        }

        /// <summary>
        /// Copies what the microphone delivered since the last call into the recording sound (by
        /// time: frame k of the recording is microphone sample start + k * micRate / soundRate).
        /// Returns the frames recorded so far into the given sound, or -1 if it is not being
        /// recorded into. Called under Gate.
        /// </summary>
        internal long RecordedInto(Sound sound, long now)
        {
            var rec = _recording;
            if (rec == null)
                return -1;
            var target = rec.Sound;
            long frames = target.Frames;
            double step = Microphone.SampleRate / (double)target.Rate;
            long heard = Microphone.Position;
            // The microphone starts over from 0 when it is given another file.
            if (rec.Input != Microphone.Loads)
            {
                rec.Input = Microphone.Loads;
                rec.MicCursor = 0;
            }
            long due = (long)Math.Ceiling((heard - rec.MicCursor) / step);
            if (due > 0)
            {
                if (rec.Loop && due > frames)
                {
                    rec.MicCursor += (due - frames) * step;
                    rec.Written += due - frames;
                    due = frames;
                }
                else if (!rec.Loop)
                    due = Math.Min(due, frames - rec.Written);
                for (long k = 0; k < due; k++)
                {
                    short sample = Microphone.Sample((long)rec.MicCursor);
                    long at = rec.Written % frames * target.Channels;
                    for (int c = 0; c < target.Channels; c++)
                        target.Data[at + c] = sample;
                    rec.MicCursor += step;
                    rec.Written++;
                }
            }
            long written = rec.Written;
            if (!rec.Loop && rec.Written >= frames)
                _recording = null;
            return sound == target ? written : -1;
        }

        /// <summary>Reports a channel's start to the device and the Played list (outside Gate).</summary>
        internal void Announce(Channel channel, PlayedSound start)
        {
            if (start == null)
                return;
            lock (_played)
                _played.Add(start);
            Device.Report("sound", channel.Describe(start));
        }
    }
}
