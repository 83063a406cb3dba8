/*
 * Measures input level by recording device 0 into a looping mono 16-bit sound, playing that sound
 * on a muted channel, and reading its samples back from the channel. The constructor runs Init,
 * which sets up the shared FMOD system and creates the sound. StartMetering starts recording,
 * playback and a timer whose ticks invoke the caller's callback, where the caller can read
 * GetRMSLeveldBFS, GetPeakLeveldBFS or GetVolumeDB. StopMetering undoes these steps, and every
 * FMOD call goes through ERRCHECK, which throws on any result other than OK.
 */
using System;
using FMOD;
using FMOD_MonoTouch;
using SoundCheckAudio;
using System.Threading;
using System.Timers;
using System.Linq;
using System.Runtime.InteropServices;

namespace SoundCheckAudio.AudioMetering
{
	/// <summary>
	/// Carries no data; HandleElapsed passes null in its place.
	/// </summary>
	public class AudioAnalyzerEventArgs : EventArgs
	{
		public AudioAnalyzerEventArgs () 
		{
		}
	}

	public class LevelMetering
	{
		/// <summary>
		/// Init replaces this with 771: 44100 / 60 is 735 in integer division, and 735 * 1.05 =
		/// 771.75 is floored.
		/// </summary>
		private int DefaultSamples = 512;
		private const int MaxSamples = 16384;
		private float[] WaveArray;

		private CREATESOUNDEXINFO Exinfo;
		private FMOD.System System; 
		private Channel Channel;
		private Sound Sound;

		private int Rate;
		private System.Timers.Timer Timer;

		private int DefaultFrequency = 44100;
		public bool Metering = false;

		public LevelMetering(int millisecondRate, EventHandler<AudioAnalyzerEventArgs> callback)
		{
			this.Rate = millisecondRate;
			this.Callback = callback;

			this.System = FMODSystemManager.Instance.GetFMODSystem ();
			Init ();

			Timer = new System.Timers.Timer(millisecondRate);
			Timer.Enabled = false;
			this.Metering = false;
		}	
		
		/// <summary>
		/// Set once from the constructor argument and raised on each timer tick, on the timer's
		/// thread-pool thread, with null event args.
		/// </summary>
		private event EventHandler<AudioAnalyzerEventArgs> Callback = null;
		
		/// begin Event Handler
		private void HandleElapsed(Object sender, ElapsedEventArgs e)
		{
            if (Callback != null)
			    this.Callback(this, null);
		}
	
		/// end Event Handler

		public int GetSamplingRate()
		{
			return Exinfo.defaultfrequency;
		}

		private void Init()
		{
            this.System = FMODSystemManager.Instance.GetFMODSystem();
            FMODSystemManager.Instance.InitSystem(16, INITFLAGS.NORMAL);
	
			this.Exinfo = new CREATESOUNDEXINFO();
			this.Exinfo.cbsize = Marshal.SizeOf(Exinfo);
			this.Exinfo.numchannels = 1;
			this.Exinfo.format = SOUND_FORMAT.PCM16;
			this.Exinfo.defaultfrequency = this.DefaultFrequency;
			// 44100 * 2 * 2 = 176400 bytes, which holds 88200 mono 16-bit samples, two seconds at
			// the default rate.
			this.Exinfo.length = (uint)(this.Exinfo.defaultfrequency * sizeof(short) * 2);

			// The sound has no file name; LOOP_NORMAL makes playback wrap around the buffer, and
			// recordStart is also told to loop over it.
			RESULT errorCheck = this.System.createSound((string)null, MODE.LOOP_NORMAL | MODE._2D | MODE.SOFTWARE | MODE.OPENUSER, ref this.Exinfo, ref this.Sound);
			ERRCHECK(errorCheck);

            DefaultSamples = (int)Math.Floor((this.DefaultFrequency / 60) * 1.05);
		}

		public bool IsMetering()
		{
			RESULT result;
			bool recording = false;

			result = this.System.isRecording (0, ref recording);
			ERRCHECK(result);

			return recording;
		}

		public void StartMetering()
		{		
			RESULT result;

			result = this.System.recordStart (0, this.Sound, true);
			ERRCHECK(result);
			
			// Playback begins 300 ms after recording, so the play position runs behind the record
			// position in the shared buffer.
			Thread.Sleep (300);
			
			result = System.playSound (CHANNELINDEX.FREE, this.Sound, false, ref this.Channel);
			ERRCHECK(result);
			
			result = this.Channel.setVolume (0f);
			ERRCHECK(result);

			// Each StartMetering adds one Elapsed subscription and each StopMetering removes one,
			// so the two calls should alternate.
			Timer.Elapsed += HandleElapsed;
			Timer.Enabled = true;
			Timer.Start ();

			Metering = true;
		}
		
		public void StopMetering()
		{
			Timer.Stop ();
			Timer.Enabled = false;
			Timer.Elapsed -= HandleElapsed;
			
			RESULT result;
			
			result = System.recordStop (0);
			ERRCHECK(result);
			
			result = this.Channel.stop ();
			ERRCHECK(result);

			Metering = false;
		}
		
		public float GetRMSLeveldBFS()
		{
			return GetRMSLeveldBFS (DefaultSamples);
		}

		public float GetPeakLeveldBFS()
		{
			return GetPeakLeveldBFS (DefaultSamples);
		}

		private float GetRMSLeveldBFS(int samples)
		{
			if (samples > MaxSamples)
				samples = MaxSamples;
			
			WaveArray = new float[samples];
			
			RESULT result;
			float sum = 0;
			
			result = this.Channel.getWaveData(WaveArray, samples, 0);
			ERRCHECK (result);

			sum = WaveArray.Sum(x => x * x);
			// 10 * log10 of the mean square equals 20 * log10 of the RMS; e.g. samples all at 0.5
			// give a mean square of 0.25 and about -6.02 dBFS.
			float RMSValue = 10.0f * (float)Math.Log10(sum / samples); // this is RMS dbFS float

			return RMSValue;
		}
		
		/// <summary>
		/// Returns the db of full scale
		/// </summary>
		/// <returns>dbPeak of full scale</returns>
		private float GetPeakLeveldBFS(int samples)
		{
			if (samples > MaxSamples)
				samples = MaxSamples;

			WaveArray = new float[samples];

			RESULT result;

			result = this.Channel.getWaveData (WaveArray, samples, 0);
			ERRCHECK (result);

			// Max takes the largest signed sample; e.g. 0.5 gives about -6.02 dBFS.
			float peak = WaveArray.Max ();

			// A peak of 0 gives negative infinity.
			double dBPeak = 20.0f * Math.Log10 (peak);

			return (float)dBPeak;
		}

		public float GetVolumeDB()
		{
			RESULT left, right;
			int numberSamplesPerChannel = 64;

			float[] leftData = new float[numberSamplesPerChannel];
			float[] rightData = new float[numberSamplesPerChannel];

			// Reads 64-bin spectra for channels 0 and 1, and the result is the largest bin of
			// their bin-by-bin average; no logarithm is applied.
			left = this.Channel.getSpectrum(leftData, numberSamplesPerChannel, 0, DSP_FFT_WINDOW.RECT);
			right = this.Channel.getSpectrum(rightData, numberSamplesPerChannel, 1, DSP_FFT_WINDOW.RECT);

			float[] avgOfLeftRightData = new float[numberSamplesPerChannel];

			for (int i = 0; i < numberSamplesPerChannel; i++) {
				avgOfLeftRightData[i] = (leftData[i] + rightData[i]) / 2;
			}

			return avgOfLeftRightData.Max();
		}
			
		private void ERRCHECK(RESULT result)
		{
			if (result != RESULT.OK)
				throw new Exception(FMOD.Error.String(result));
		}
	}
}
