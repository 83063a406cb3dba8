// FMOD stand-in: a channel playing a sound in real time. Its play position advances with a
// stopwatch at the channel's frequency while it is not paused; a sound that does not loop ends
// when the position reaches its length. All state is guarded by the owning system's lock.
using System;
using System.Diagnostics;
using System.Globalization;

namespace FMOD
{
    public class Channel
    {
        readonly System _system;
        internal readonly Sound Sound;
        internal readonly int Id;

        float _volume = 1f, _pan, _frequency;
        bool _paused, _everUnpaused, _reported;
        CHANNEL_CALLBACK _callback;
        /// <summary>Play position in frames at _since (ticks of System.Clock).</summary>
        double _position;
        long _since;

        internal bool Stopped, Ended, EndHandled;

        internal Channel(System system, int id, Sound sound, bool paused, long now)
        {
            _system = system;
            Id = id;
            Sound = sound;
            _frequency = sound.Rate;
            _paused = paused;
            _everUnpaused = !paused;
            _since = now;
        }

        internal CHANNEL_CALLBACK Callback => _callback;

        internal double Position(long now)
        {
            if (_paused || Stopped || Ended)
                return _position;
            return _position + (now - _since) * (double)_frequency / Stopwatch.Frequency;
        }

        /// <summary>Folds the time played so far into the position, before a change of rate or pause.</summary>
        void Settle(long now)
        {
            _position = Position(now);
            _since = now;
        }

        /// <summary>Notes the end of a sound that does not loop; true while the channel still plays.</summary>
        internal bool Update(long now)
        {
            if (!Stopped && !Ended && !Sound.Loop && Position(now) >= Sound.Frames)
            {
                _position = Sound.Frames;
                Ended = true;
            }
            return !Stopped && !Ended;
        }

        /// <summary>The start to report, once, as soon as the channel has been playing unpaused.</summary>
        internal PlayedSound TakeStart()
        {
            if (_reported || !_everUnpaused)
                return null;
            _reported = true;
            return new PlayedSound((int)Math.Round(Sound.Frames * 1000.0 / _frequency), _volume, _pan);
        }

        internal string Describe(PlayedSound played)
        {
            return string.Format(CultureInfo.InvariantCulture, "{0} ms, volume {1:0.####}, pan {2:0.##}{3}",
                played.LengthMs, played.Volume, played.Pan, Sound.Loop ? ", looping" : "");
        }

        /// <summary>As in FMOD, a channel that has ended or been stopped has given up its handle.</summary>
        RESULT Set(Action<long> change)
        {
            PlayedSound start;
            bool live;
            lock (_system.Gate)
            {
                long now = System.Now;
                live = Update(now);
                if (live)
                    change(now);
                start = TakeStart();
            }
            _system.Announce(this, start);
            return live ? RESULT.OK : RESULT.ERR_INVALID_HANDLE;
        }

        public RESULT setVolume(float volume)
        {
            if (float.IsNaN(volume))
                return RESULT.ERR_INVALID_PARAM;
            lock (_system.Gate)
                _volume = Math.Clamp(volume, 0f, 1f);
            return RESULT.OK;
        }

        public RESULT setPan(float pan)
        {
            if (float.IsNaN(pan))
                return RESULT.ERR_INVALID_PARAM;
            lock (_system.Gate)
                _pan = Math.Clamp(pan, -1f, 1f);
            return RESULT.OK;
        }

        /// <summary>Playback rate in frames per second; the sound's own rate plays it at its length.</summary>
        public RESULT setFrequency(float frequency)
        {
            if (!(frequency > 0f) || float.IsInfinity(frequency))
                return RESULT.ERR_INVALID_PARAM;
            lock (_system.Gate)
            {
                long now = System.Now;
                if (Update(now))
                    Settle(now);
                _frequency = frequency;
            }
            return RESULT.OK;
        }

        public RESULT setCallback(CHANNEL_CALLBACK callback)
        {
            lock (_system.Gate)
                _callback = callback;
            return RESULT.OK;
        }

        public RESULT setPaused(bool paused)
        {
            return Set(now =>
            {
                if (paused == _paused)
                    return;
                Settle(now);
                _paused = paused;
                if (!paused)
                    _everUnpaused = true;
            });
        }

        public RESULT getPaused(ref bool paused)
        {
            bool value = false;
            RESULT result = Set(now => value = _paused);
            paused = value;
            return result;
        }

        /// <summary>Stops the channel for good; a stopped channel does not call back.</summary>
        public RESULT stop()
        {
            return Set(now =>
            {
                Settle(now);
                Stopped = true;
            });
        }

        /// <summary>True from playSound until the sound's end or stop(), paused or not; then ERR_INVALID_HANDLE.</summary>
        public RESULT isPlaying(ref bool isplaying)
        {
            bool playing = false;
            RESULT result = Set(now => playing = true);
            isplaying = playing;
            return result;
        }

        /// <summary>
        /// The latest numvalues samples of what the channel plays, as sample/32768, before volume
        /// and pan: for the sound being recorded into, the newest samples recorded; otherwise the
        /// ones leading up to the play position. channeloffset 0 and 1 are the left and right of
        /// the stereo output, which a mono sound feeds alike.
        /// </summary>
        public RESULT getWaveData(float[] wavearray, int numvalues, int channeloffset)
        {
            if (wavearray == null || numvalues <= 0 || numvalues > wavearray.Length)
                return RESULT.ERR_INVALID_PARAM;
            return Read(wavearray, numvalues, channeloffset);
        }

        /// <summary>
        /// Magnitude spectrum of the same numvalues samples getWaveData gives: a plain DFT with a
        /// rectangular window, bin k at k * rate / numvalues Hz (bins past the middle mirror the
        /// ones below it), scaled so a sine of amplitude A on a bin reads A; values are kept to 0..1.
        /// </summary>
        public RESULT getSpectrum(float[] spectrumarray, int numvalues, int channeloffset, DSP_FFT_WINDOW windowtype)
        {
            if (spectrumarray == null || numvalues <= 0 || numvalues > spectrumarray.Length || windowtype != DSP_FFT_WINDOW.RECT)
                return RESULT.ERR_INVALID_PARAM;
            var wave = new float[numvalues];
            RESULT result = Read(wave, numvalues, channeloffset);
            if (result != RESULT.OK)
                return result;

            int n = numvalues;
            var cos = new double[n];
            var sin = new double[n];
            for (int i = 0; i < n; i++)
            {
                cos[i] = Math.Cos(2 * Math.PI * i / n);
                sin[i] = Math.Sin(2 * Math.PI * i / n);
            }
            for (int k = 0; k < n; k++)
            {
                double re = 0, im = 0;
                for (int i = 0; i < n; i++)
                {
                    int t = (int)((long)k * i % n);
                    re += wave[i] * cos[t];
                    im -= wave[i] * sin[t];
                }
                double scale = (k == 0 || 2 * k == n) ? 1.0 / n : 2.0 / n;
                spectrumarray[k] = (float)Math.Min(1.0, Math.Sqrt(re * re + im * im) * scale);
            }
            return RESULT.OK;
        }

        RESULT Read(float[] into, int count, int channeloffset)
        {
            if (channeloffset < 0 || channeloffset >= Math.Max(Sound.Channels, 2))
                return RESULT.ERR_INVALID_PARAM;
            int channel = Math.Min(channeloffset, Sound.Channels - 1);
            int frames = Sound.Frames;

            PlayedSound start;
            lock (_system.Gate)
            {
                long now = System.Now;
                bool playing = Update(now);
                start = TakeStart();
                long recorded = _system.RecordedInto(Sound, now);
                for (int i = 0; i < count; i++)
                {
                    float value = 0f;
                    if (!playing || frames == 0)
                    {
                    }
                    else if (recorded >= 0)
                    {
                        // Recording: the newest frames written, as far back as the buffer holds.
                        long frame = recorded - count + i;
                        if (frame >= 0 && frame >= recorded - frames)
                            value = Sound.Sample(frame % frames, channel) / 32768f;
                    }
                    else
                    {
                        long frame = (long)Math.Floor(Position(now)) - count + i;
                        if (frame >= 0 && (frame < frames || Sound.Loop))
                            value = Sound.Sample(frame % frames, channel) / 32768f;
                    }
                    into[i] = value;
                }
            }
            _system.Announce(this, start);
            return RESULT.OK;
        }
    }
}
