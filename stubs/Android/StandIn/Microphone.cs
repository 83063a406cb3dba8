// Stand-in for the device microphone: it hears a WAV file (16-bit PCM, first channel) played in
// real time and looped from the moment it is loaded; with no file it hears silence.
using System;
using System.Diagnostics;
using System.IO;

namespace StandIn
{
    public static class Microphone
    {
        static short[] _samples = new short[0];
        static readonly Stopwatch _clock = Stopwatch.StartNew();
        static long _start;

        public static int SampleRate { get; private set; } = 44100;

        /// <summary>Counts the inputs loaded: positions count from 0 again after each.</summary>
        public static int Loads { get; private set; }

        static Microphone()
        {
            Load(Device.Settings.Mic);
        }

        public static void Load(string wavPath)
        {
            var samples = new short[0];
            var rate = 44100;
            if (!string.IsNullOrEmpty(wavPath))
                samples = ReadWav(File.ReadAllBytes(wavPath), out rate);
            lock (_clock)
            {
                _samples = samples;
                SampleRate = rate;
                _start = _clock.ElapsedTicks;
                Loads++;
            }
        }

        /// <summary>Index of the sample being heard now, counted from the load.</summary>
        public static long Position
        {
            get
            {
                lock (_clock)
                    return (long)((_clock.ElapsedTicks - _start) * (double)SampleRate / Stopwatch.Frequency);
            }
        }

        public static short Sample(long index)
        {
            var samples = _samples;
            return samples.Length == 0 ? (short)0 : samples[index % samples.Length];
        }

        /// <summary>Largest absolute sample heard from index 'from' (inclusive) to 'to' (exclusive).</summary>
        public static int MaxAbs(long from, long to)
        {
            var samples = _samples;
            if (samples.Length == 0 || to <= from)
                return 0;
            if (to - from > samples.Length)
                from = to - samples.Length;
            int max = 0;
            for (long i = from; i < to; i++)
                max = Math.Max(max, Math.Abs((int)samples[i % samples.Length]));
            return Math.Min(max, short.MaxValue);
        }

        /// <summary>Reads the PCM samples of a RIFF/WAVE image, keeping the first channel.</summary>
        public static short[] ReadWav(byte[] wav, out int sampleRate)
        {
            sampleRate = 44100;
            int channels = 1, bits = 16;
            int pos = 12;
            while (pos + 8 <= wav.Length)
            {
                var id = System.Text.Encoding.ASCII.GetString(wav, pos, 4);
                int size = BitConverter.ToInt32(wav, pos + 4);
                int body = pos + 8;
                if (id == "fmt ")
                {
                    channels = BitConverter.ToInt16(wav, body + 2);
                    sampleRate = BitConverter.ToInt32(wav, body + 4);
                    bits = BitConverter.ToInt16(wav, body + 14);
                }
                else if (id == "data")
                {
                    if (bits != 16)
                        throw new InvalidDataException("only 16-bit PCM is read");
                    size = Math.Min(size, wav.Length - body);
                    int frame = 2 * Math.Max(1, channels);
                    var samples = new short[size / frame];
                    for (int i = 0; i < samples.Length; i++)
                        samples[i] = BitConverter.ToInt16(wav, body + i * frame);
                    return samples;
                }
                pos = body + size + (size & 1);
            }
            throw new InvalidDataException("no data chunk");
        }
    }
}
