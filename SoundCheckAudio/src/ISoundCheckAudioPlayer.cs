/*
 * Declares a disposable player with a rainbow sound, a background-plus-foreground sound with a
 * noise level, and a list of sounds, each with pause, resume and stop, plus completion events.
 */
using System;
using System.Collections.Generic;

namespace SoundCheckAudio
{
	public interface ISoundCheckAudioPlayer : IDisposable
	{
		event EventHandler PlaySoundFinished;
		event EventHandler PlaySoundsFinished;

		void Initialize();
		void PlayRainbowSound(string fileName);
		void StopRainbowSound();
		void PlaySound(string backgroundFileName, string foregroundFileName, float backgroundNoiseLevel, bool isBackgroundNoisePlaying);
		void MuteBackgroundSound();
		void PauseSound();
		void ResumeSound();
		void StopSound();
		void PlaySounds(IList<string> fileNames);
		void PauseSounds();
		void ResumeSounds();		
		void StopSounds();
		void SystemUpdate();
	}
}
