using System;

namespace SoundCheckMono.Common
{
	/// <summary>
	/// Represents a source for calculating current noise levels in decibels.
	/// </summary>
	public interface INoiseLevelService : IDisposable
	{
		/// <summary>
		/// Returns the current level in dB SPL.
		/// </summary>
		int GetCurrentNoiseLeveldBSPL ();
		
		void Start ();
		
		void Stop ();
	}
}
