using System;
using Android.Media;
using SoundCheckAudio_MonoAndroid;

namespace SoundCheckMono.Common
{
	public class VolumeMeterRecorder : INoiseLevelService, IDisposable
	{			
		private MediaRecorder _recorder;
		private MicInputDbTable _dbConverter;
		private bool _isRecording;

		public VolumeMeterRecorder ()
		{
			Init ();
		}
	
		private void Init ()
		{
			if (_recorder == null) {
				_recorder = new MediaRecorder ();
				_dbConverter = new MicInputDbTable ();
				_isRecording = false;
			}
		}
		
		/// <summary>
		/// Calling this while already recording does nothing. The recorder writes to /dev/null
		/// because only its amplitude is read. If Start throws IllegalStateException, the flag
		/// stays false and the recorder is released, so the next Start begins with a new one.
		/// </summary>
		public void Start () 
		{		
			if (_isRecording) {
				return;
			}
			Init ();
			_recorder.SetAudioSource (AudioSource.Mic);
			_recorder.SetOutputFormat (OutputFormat.ThreeGpp);
			_recorder.SetAudioEncoder (AudioEncoder.AmrNb);
			_recorder.SetOutputFile ("/dev/null");
			_recorder.Prepare ();
			try {
				_recorder.Start ();
				_isRecording = true;
			} catch (Java.Lang.IllegalStateException e) {
				e.PrintStackTrace ();
				_recorder.Release ();
				_recorder = null;
			}
		}
		
		public void Stop () 
		{
			if (_isRecording) {
				_recorder.Stop ();
			}
			_isRecording = false;
		}
		
		/// <summary>
		/// Returns 40 when the recorder has been released. MaxAmplitude is read against the
		/// recorder's previous reading.
		/// </summary>
		public int GetCurrentNoiseLeveldBSPL ()
		{
			if (_recorder != null) {
				int level = _recorder.MaxAmplitude;
				Console.WriteLine ("Recorder Value: " + level);
				return (int) _dbConverter.ConvertVolumeLevelToDecibels (level);
			} else {
				return 40;
			}
		}
		
		/// <summary>
		/// Releases the native recorder. After this, Start creates a new recorder through Init.
		/// </summary>
		public void Dispose () 
		{
			if (_recorder != null) {
				if (_isRecording) {
					Stop ();
				}
				_recorder.Release ();
				_recorder = null;
			}
		}
	}
}
