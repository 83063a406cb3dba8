namespace SoundCheckMono.Common
{
	/// <summary>
	/// Screen for noise check.
	/// </summary>
	public interface INoiseCheckScreen : INoiseLevelMeterView
	{	
		void DisplayNoiseLevelWarning (string warning);
		
		/// <summary>
		/// Shows the highest level seen so far, in decibels.
		/// </summary>
		void DisplayPeakLevel (int peakLevel);		
	}
}
