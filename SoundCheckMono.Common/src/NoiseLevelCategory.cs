namespace SoundCheckMono.Common
{
	/// <summary>
	/// Categories of noise levels.
	/// </summary>
	public enum NoiseLevelCategory
	{
		/// <summary>
		/// Unknown is the starting state; no level is mapped to it.
		/// </summary>
		Unknown,
		Below70dB,
		Between70dBAnd80dB,
		Between80dBAnd90dB,
		Between90dBAnd100dB,
		Between100dBAnd110dB,
		Between110dBAnd120dB,
		Between120dBAnd130dB,
		Above130dB		
	}
}
