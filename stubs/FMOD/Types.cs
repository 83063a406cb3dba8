// FMOD stand-in: the result codes, flags, enums, callback and sound-creation info that the app's
// FMOD callers use, with FMOD's names.
using System;
using System.Runtime.InteropServices;

namespace FMOD
{
    public enum RESULT
    {
        OK,
        ERR_FILE_BAD,
        ERR_FILE_NOTFOUND,
        ERR_FORMAT,
        ERR_INITIALIZED,
        ERR_INVALID_HANDLE,
        ERR_INVALID_PARAM,
        ERR_UNINITIALIZED,
    }

    [Flags]
    public enum MODE : uint
    {
        DEFAULT = 0x0,
        LOOP_NORMAL = 0x2,
        _2D = 0x8,
        SOFTWARE = 0x40,
        OPENUSER = 0x100,
        OPENMEMORY = 0x800,
    }

    [Flags]
    public enum INITFLAGS : uint
    {
        NORMAL = 0x0,
    }

    public enum SOUND_FORMAT
    {
        NONE,
        PCM16,
    }

    public enum CHANNELINDEX
    {
        /// <summary>Any free channel; when all are busy the oldest playing one is taken over.</summary>
        FREE = -1,
    }

    public enum DSP_RESAMPLER
    {
        LINEAR,
    }

    public enum DSP_FFT_WINDOW
    {
        RECT,
    }

    public enum CHANNEL_CALLBACKTYPE
    {
        END,
    }

    /// <summary>Called from System.update() on the thread calling it; channel is the channel's id.</summary>
    public delegate RESULT CHANNEL_CALLBACK(IntPtr channel, CHANNEL_CALLBACKTYPE type, IntPtr commanddata1, IntPtr commanddata2);

    /// <summary>
    /// Extra information for createSound. cbsize must be Marshal.SizeOf of this struct. For a user
    /// sound (OPENUSER) length is its buffer size in bytes, with numchannels, defaultfrequency and
    /// format PCM16; the other uses do not read it.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct CREATESOUNDEXINFO
    {
        public int cbsize;
        public uint length;
        public int numchannels;
        public int defaultfrequency;
        public SOUND_FORMAT format;
        public uint decodebuffersize;
    }

    public static class Error
    {
        public static string String(RESULT errcode)
        {
            switch (errcode)
            {
                case RESULT.OK: return "No errors.";
                case RESULT.ERR_FILE_BAD: return "Error loading file.";
                case RESULT.ERR_FILE_NOTFOUND: return "File not found.";
                case RESULT.ERR_FORMAT: return "Unsupported file or audio format.";
                case RESULT.ERR_INITIALIZED: return "Cannot call this command after System::init.";
                case RESULT.ERR_INVALID_HANDLE: return "An invalid object handle was used.";
                case RESULT.ERR_INVALID_PARAM: return "An invalid parameter was passed to this function.";
                case RESULT.ERR_UNINITIALIZED: return "This command failed because System::init was not called.";
                default: return "Unknown error.";
            }
        }
    }

    /// <summary>Creates systems, as FMOD's factory does.</summary>
    public static class Factory
    {
        public static RESULT System_Create(ref System system)
        {
            system = new System();
            return RESULT.OK;
        }
    }

    /// <summary>A sound as the device reported it when it started (stand-in only, for tests).</summary>
    public sealed record PlayedSound(int LengthMs, float Volume, float Pan);
}
