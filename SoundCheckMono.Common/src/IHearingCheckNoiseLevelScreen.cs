namespace SoundCheckMono.Common
{	
	/// <summary>
	/// Screen for noise level meter.
	/// </summary>
	public interface IHearingCheckNoiseLevelScreen : INoiseLevelMeterView
	{				
		/// <summary>
		/// Shows or clears a warning that the surroundings are too loud.
		/// </summary>
		void DisplayNoiseLevelIsTooLoud (bool isTooLoud);
	}
}
