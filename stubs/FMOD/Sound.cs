// FMOD stand-in: a sound, held as 16-bit PCM frames (interleaved when it has several channels),
// made from a WAV file, a WAV image in memory or an empty user buffer to record into.
using System;
using System.Buffers.Binary;
using System.IO;
using System.Text;

namespace FMOD
{
    public class Sound
    {
        internal readonly System Owner;
        /// <summary>Samples, Frames * Channels of them; a user sound's are written by recording.</summary>
        internal readonly short[] Data;
        internal readonly int Channels;
        internal readonly int Rate;
        internal readonly int Frames;
        internal readonly bool Loop;
        internal readonly bool User;

        internal Sound(System owner, short[] data, int channels, int rate, bool loop, bool user)
        {
            Owner = owner;
            Data = data;
            Channels = channels;
            Rate = rate;
            Frames = data.Length / channels;
            Loop = loop;
            User = user;
        }

        /// <summary>Frees the sound: channels still playing it stop (without calling back).</summary>
        public RESULT release()
        {
            return Owner.Release(this);
        }

        internal short Sample(long frame, int channel)
        {
            return Data[frame * Channels + channel];
        }

        internal static RESULT FromFile(System owner, string name, MODE mode, out Sound sound)
        {
            sound = null;
            byte[] image;
            try
            {
                if (!File.Exists(name))
                    return RESULT.ERR_FILE_NOTFOUND;
                image = File.ReadAllBytes(name);
            }
            catch (IOException)
            {
                return RESULT.ERR_FILE_BAD;
            }
            catch (UnauthorizedAccessException)
            {
                return RESULT.ERR_FILE_BAD;
            }
            return FromWav(owner, image, mode, out sound);
        }

        /// <summary>
        /// Reads a RIFF/WAVE image of 16-bit PCM. The sound is as long as the data chunk's size
        /// field says (cut at the end of the image if that is shorter); bytes after it are ignored.
        /// </summary>
        internal static RESULT FromWav(System owner, byte[] wav, MODE mode, out Sound sound)
        {
            sound = null;
            if (wav == null || wav.Length < 12 || Encoding.ASCII.GetString(wav, 0, 4) != "RIFF" || Encoding.ASCII.GetString(wav, 8, 4) != "WAVE")
                return RESULT.ERR_FORMAT;

            int channels = 0, rate = 0;
            long pos = 12;
            while (pos + 8 <= wav.Length)
            {
                string id = Encoding.ASCII.GetString(wav, (int)pos, 4);
                long size = BinaryPrimitives.ReadUInt32LittleEndian(wav.AsSpan((int)pos + 4, 4));
                long body = pos + 8;
                if (id == "fmt ")
                {
                    if (size < 16 || body + 16 > wav.Length)
                        return RESULT.ERR_FORMAT;
                    var fmt = wav.AsSpan((int)body, 16);
                    int tag = BinaryPrimitives.ReadUInt16LittleEndian(fmt);
                    channels = BinaryPrimitives.ReadUInt16LittleEndian(fmt.Slice(2));
                    rate = BinaryPrimitives.ReadInt32LittleEndian(fmt.Slice(4));
                    int bits = BinaryPrimitives.ReadUInt16LittleEndian(fmt.Slice(14));
                    // 1 is PCM, 0xFFFE the extensible header that also carries PCM.
                    if ((tag != 1 && tag != 0xFFFE) || bits != 16 || channels < 1 || rate <= 0)
                        return RESULT.ERR_FORMAT;
                }
                else if (id == "data")
                {
                    if (channels == 0)
                        return RESULT.ERR_FORMAT;
                    long bytes = Math.Min(size, wav.Length - body);
                    int frames = (int)(bytes / (2 * channels));
                    var data = new short[frames * channels];
                    for (int i = 0; i < data.Length; i++)
                        data[i] = BinaryPrimitives.ReadInt16LittleEndian(wav.AsSpan((int)body + 2 * i, 2));
                    sound = new Sound(owner, data, channels, rate, (mode & MODE.LOOP_NORMAL) != 0, false);
                    return RESULT.OK;
                }
                pos = body + size + (size & 1);
            }
            return RESULT.ERR_FORMAT;
        }
    }
}
