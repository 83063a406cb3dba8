/*
 * Plays audio through the shared FMOD system in two ways: sounds loaded from files and addressed
 * by integer handles, and sine-tone pulse trains generated in memory as a WAV file. Initialize
 * must run first, since it fetches and initializes the system, reads the mixer's sample rate into
 * systemFreq and binds the tone callback. Loaded sounds and their channels live in two
 * dictionaries keyed by counters. Only the most recent tone's sound and channel are kept, in
 * toneSound and channel. When FMOD reports a callback on a tone channel, toneFinished forwards it
 * to the static toneDonePlaying delegate.
 */
using System;
using System.IO;
using FMOD;
using FMOD_MonoTouch;
using SoundCheckAudio;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace SoundCheckAudio
{	
	public class FMODAudioPlayer : IAudioPlayer
	{		
		/// <summary>
		/// Kept in a field so the delegate handed to native FMOD stays reachable while a channel
		/// may call it.
		/// </summary>
		private FMOD.CHANNEL_CALLBACK channelCallback;
		
		/// <summary>
		/// Static, so it is shared by every player instance; toneFinished calls it for each channel
		/// callback of any type.
		/// </summary>
		public static ToneDonePlaying toneDonePlaying;
		public delegate void ToneDonePlaying();

		public FMOD.System system;
		private Dictionary<uint, Sound> sounds;
		private Dictionary<uint, Channel> channels;
		private CREATESOUNDEXINFO exinfo;
		/// <summary>
		/// Sound handles are issued from 1 upward and channel handles from 10001 upward, each in
		/// its own dictionary.
		/// </summary>
		private uint currentHandle = 0;
		private uint currentChannel = 10000;
		private int systemFreq;
		private Channel channel;
		private Sound toneSound;

		public FMODAudioPlayer ()
		{}

		public void Initialize()
		{
			this.system = FMODSystemManager.Instance.GetFMODSystem();

			FMODSystemManager.Instance.InitSystem(32, INITFLAGS.NORMAL);

			sounds = new Dictionary<uint, Sound>();
			channels = new Dictionary<uint, Channel>();
			exinfo = new CREATESOUNDEXINFO();

			SetSystemFrequency();
			this.channelCallback = toneFinished;
		}

		public bool isPlaying()
		{
			bool playing = false;
			RESULT result = RESULT.OK;
			
			if (channel != null) 
			{
				result = channel.isPlaying (ref playing);
                // An invalid-handle result is not thrown, so the method returns whatever playing
                // holds, which is false unless FMOD set it.
                if (result != FMOD.RESULT.ERR_INVALID_HANDLE) ERRCHECK(result);
			}

			return playing;
		}

		public void SystemUpdate()
		{
			if (this.system != null) {
				RESULT errorCheck = this.system.update ();
				ERRCHECK(errorCheck);
			}
		}

		public uint LoadSound(string fileName)
		{
			if (this.system == null)
				throw new Exception("Not initialized.");

			RESULT result;
			Sound sound = null;

			result = system.createSound(fileName, MODE.DEFAULT, ref sound);
			ERRCHECK(result);

			currentHandle += 1;
			sounds.Add(currentHandle, sound);

			return currentHandle;
		}

		public void PlayTone(float frequency, int pulses, int toneDuration, int silenceDuration, float volume, float pan)
		{
			RESULT result;

			WaveDataChunk chunk = new WaveDataChunk();
			WaveFormatChunk format = new WaveFormatChunk((uint)systemFreq);
			WaveHeader header = new WaveHeader();

			// Bytes of mono 16-bit audio are rate * channels * 2 * seconds, counting one silence
			// between each pair of pulses. E.g. 44100 Hz with 3 pulses of 200 ms and 100 ms gaps
			// gives 0.6 + 0.2 = 0.8 s, which is 70560 bytes.
			uint totalByteCount = Convert.ToUInt32((systemFreq * format.Channels * 2 * (((toneDuration)/1000.0f * pulses) + ((silenceDuration/1000.0f)* (pulses - 1)))));

			// 36 covers the WAVE tag (4), the fmt chunk (8 + 16) and the data chunk header (8);
			// GetBuffer later rewrites this field from the stream length.
			header.FileLength = totalByteCount + 36;

			//length of the whole sound data, different from decodebuffersize
			chunk.ChunkSize = totalByteCount;
			chunk.AudioBuffer = new Int16[totalByteCount];

			GenerateSamples (chunk, frequency, pulses, toneDuration, silenceDuration);

			//This struct must be filled out otherwise the valuse in it will come out as the wrong value
			//to FMOD.
			exinfo.cbsize = Marshal.SizeOf(exinfo);
			exinfo.decodebuffersize = (uint)systemFreq;
			exinfo.numchannels = 1;
			exinfo.defaultfrequency = systemFreq;
			exinfo.format = SOUND_FORMAT.PCM16;

			byte[] byteBuffer = GetBuffer(header, format, chunk);

			// With OPENMEMORY, this length tells FMOD how many bytes of byteBuffer to read as the
			// file.
			exinfo.length = (uint)byteBuffer.Length;

			// Only the last tone is tracked, so its sound is released before the next is made.
			if (toneSound != null)
			{
				result = toneSound.release();
				ERRCHECK(result);
			}

			Sound sound = null;
			result = system.createSound(byteBuffer, MODE._2D | MODE.SOFTWARE | MODE.OPENMEMORY, ref exinfo, ref sound);
			ERRCHECK (result);
			toneSound = sound;

			// playSound overwrites the channel field, so stopTone and isPlaying only see this
			// latest tone.
			result = system.playSound(CHANNELINDEX.FREE, sound, false, ref channel);
			ERRCHECK (result);

			result = channel.setFrequency(systemFreq);
			ERRCHECK(result);

			//there are different types of setVolume, but we are just going to use hte simple one
			result = channel.setVolume(volume);
			ERRCHECK(result);

			result = channel.setCallback(this.channelCallback);
			ERRCHECK(result);

			result = channel.setPan (pan);
			ERRCHECK (result);

			result = channel.setPaused (false);
			ERRCHECK (result);
		}

		private static RESULT toneFinished(System.IntPtr inChannel, CHANNEL_CALLBACKTYPE type, System.IntPtr commanddata1, System.IntPtr commanddata2)
		{
			FMODAudioPlayer.toneDonePlaying ();
			return FMOD.RESULT.OK;
		}

		private void GenerateSamples(WaveDataChunk waveData, float frequency, int pulses, int toneDuration, int silenceDuration)
		{
			int systemSampleRate = systemFreq;

			// Mono samples, e.g. 200 ms at 44100 Hz gives 200*44 = 8800. The rate is truncated to
			// whole kHz first.
			uint samplesForToneDuration = Convert.ToUInt32(toneDuration * (systemSampleRate/1000));
			uint samplesForSilentDuration = Convert.ToUInt32(silenceDuration * (systemSampleRate/1000));
			// The ramp is 5% of the tone, capped at 128 samples, e.g. 8800 samples give 440 and
			// are cut to 128.
			uint samplesForRiseFall = Convert.ToUInt32(samplesForToneDuration * .05f);
			
			// Limit the rise/fall duration to a max of 128 samples.
			if(samplesForRiseFall > 128)
				samplesForRiseFall = 128;

			//loop through the data one frequency pulse at a time.
			for (uint f = 0; f < pulses; f++) 
			{
				// Pulse f starts after f tone-plus-silence blocks; e.g. 8800 tone samples and 4400
				// silence samples put pulse 1 at 13200 through 21999.
				uint startAtIndex = ((samplesForToneDuration + samplesForSilentDuration) * (f));
				uint endAtIndex = ((samplesForToneDuration + samplesForSilentDuration) * (f) + samplesForToneDuration - 1);

				//sample the sine wave
				for (uint s = 0; s < samplesForToneDuration; s++) 
				{
					// The sine is at full scale, Int16.MaxValue, and its phase restarts at zero
					// for each pulse because s counts from the pulse start.
					waveData.AudioBuffer [startAtIndex + s] = Convert.ToInt16(Math.Sin (2 * Math.PI * s * (1.0f * frequency / systemSampleRate)) * (double)Int16.MaxValue);
				}

				//a loop that creates the rise and fall of an audio pulse
				//apply a cosine window. Not a sine window.  A cosine window.
				for(uint s = 0; s < samplesForRiseFall; s++)
				{
					//audacity rise/fall
					double riseFallVal = (0.5 * ( 1 - Math.Cos((Math.PI * s) / (samplesForRiseFall - 1)) ));
					// The raised-cosine gain climbs from 0 at s = 0 to 1 at s = samplesForRiseFall
					// - 1. It is applied to the first samples of the pulse and, mirrored, to the
					// last ones, so both edges fade.
					waveData.AudioBuffer [startAtIndex + s] = Convert.ToInt16(waveData.AudioBuffer [startAtIndex + s] * riseFallVal);
					waveData.AudioBuffer [endAtIndex - s] = Convert.ToInt16(waveData.AudioBuffer [endAtIndex - s] * riseFallVal);
				}
			}
		}

		private byte[] GetBuffer(WaveHeader waveHeader, WaveFormatChunk waveFormat, WaveDataChunk waveData)
		{
			MemoryStream stream = new MemoryStream();
			BinaryWriter writer = new BinaryWriter(stream);

			// Fields are written in RIFF order: RIFF header, fmt chunk, then data chunk. The ASCII
			// chunk ids write one byte per char.
			writer.Write(waveHeader.GroupID.ToCharArray());
			writer.Write(waveHeader.FileLength);
			writer.Write(waveHeader.RiffType.ToCharArray());

			writer.Write(waveFormat.ChunkID.ToCharArray());
			writer.Write(waveFormat.ChunkSize);
			writer.Write(waveFormat.FormatTag);
			writer.Write(waveFormat.Channels);
			writer.Write(waveFormat.SamplesPerSec);
			writer.Write(waveFormat.AvgBytesPerSec);
			writer.Write(waveFormat.BlockAlign);
			writer.Write(waveFormat.BitsPerSample);

			writer.Write(waveData.ChunkID.ToCharArray());
			writer.Write(waveData.ChunkSize);
			foreach (short shortAudio in waveData.AudioBuffer)
				writer.Write(shortAudio);
			
			//fix the file length field
			writer.Seek(4, SeekOrigin.Begin);
			// After seeking back to offset 4, the RIFF size field gets the total stream length
			// minus the 8 bytes of the RIFF id and size field.
			uint filelength = (uint)writer.BaseStream.Length;
			writer.Write(filelength - 8);
			writer.Close();
			
			byte[] buffer = stream.GetBuffer();
			stream.Dispose();
			return buffer;
		}

		private void SetSystemFrequency ()
		{
			SOUND_FORMAT sFormat = SOUND_FORMAT.NONE;
			int numChannels = 0, samplesPerChannel = 0;
			DSP_RESAMPLER resamplerMethod = 0;
			int bitsPerChannel = 0;

			// Only the sample rate is kept; the other format values FMOD returns are discarded.
			RESULT result = system.getSoftwareFormat (ref systemFreq, ref sFormat, ref numChannels, ref samplesPerChannel,
			                                          ref resamplerMethod, ref bitsPerChannel);
			ERRCHECK (result);
		}

		public uint Play(uint soundHandle)
		{
			if (this.system == null)
				throw new Exception("Not initialized.");

			RESULT result;
			Sound sound = null;

			if (!sounds.TryGetValue(soundHandle, out sound))
				throw new ArgumentException("soundHandle not found");

			Channel channel = null;
			result = system.playSound(CHANNELINDEX.FREE, sound, false, ref channel);
			ERRCHECK(result);

			currentChannel += 1;
			// Channel entries are never removed, so a handle still resolves after its sound ends,
			// and FMOD may then return an invalid-handle result.
			channels.Add(currentChannel, channel);

			return currentChannel;
		}

		public void Stop(uint channelHandle)
		{
			if (this.system == null)
				throw new Exception("Not initialized.");

			RESULT result;
			Channel channel = null;

			// As in Pause and Unpause, an unknown handle throws ArgumentException, an
			// invalid-handle result is ignored, and the channel is stopped only if it reports
			// playing.
			if (!channels.TryGetValue(channelHandle, out channel))
				throw new ArgumentException("channelHandle not found");

			bool playing = false;
			result = channel.isPlaying(ref playing);
			if (result != FMOD.RESULT.ERR_INVALID_HANDLE) ERRCHECK(result);
			if (playing)
			{
				result = channel.stop();
				ERRCHECK(result);
			}
		}

		public void stopTone()
		{
			RESULT result = RESULT.OK;

			if(channel != null)
			{
                // Clearing the callback before stopping means toneFinished is not called through
                // this channel afterwards.
                result = channel.setCallback(null);
				ERRCHECK(result);

				result = channel.stop();
				ERRCHECK(result);

				// With channel null, isPlaying returns false and a second stopTone does nothing.
				channel = null;
			}
		}

		public void Pause(uint channelHandle)
		{
			if (this.system == null)
				throw new Exception("Not initialized.");

			RESULT result;
			Channel channel = null;

			if (!channels.TryGetValue(channelHandle, out channel))
				throw new ArgumentException("channelHandle not found");

			bool playing = false;
			result = channel.isPlaying(ref playing);
			if (result != FMOD.RESULT.ERR_INVALID_HANDLE) ERRCHECK(result);
			if (playing)
			{
				result = channel.setPaused(true);
				ERRCHECK(result);
			}
		}

		public void Unpause(uint channelHandle)
		{
			if (this.system == null)
				throw new Exception("Not initialized.");

			RESULT result;
			Channel channel = null;

			if (!channels.TryGetValue(channelHandle, out channel))
				throw new ArgumentException("channelHandle not found");

			bool paused = false;
			result = channel.getPaused(ref paused);
			if (result != FMOD.RESULT.ERR_INVALID_HANDLE) ERRCHECK(result);
			if (paused)
			{
				result = channel.setPaused(false);
				ERRCHECK(result);
			}
		}			

		private void ERRCHECK(RESULT result)
		{
			if (result != RESULT.OK)
				throw new Exception(string.Format("FMOD ERROR - {0}", result));
		}
	}
}
