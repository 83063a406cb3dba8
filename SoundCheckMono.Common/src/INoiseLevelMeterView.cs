namespace SoundCheckMono.Common
{
	/// <summary>
	/// Represents the UI portion of a Noise Level meter
	/// </summary>
	public interface INoiseLevelMeterView
	{
		/// <summary>
		/// Sets the current decibel level displayed by the views.
		/// </summary>
		/// <param name="currentLevel">Current noise level in decibels.</param>
		void DisplayCurrentLevel (int currentLevel);		
		
		/// <summary>
		/// Called only when the band has changed, not on every reading.
		/// </summary>
		void DisplayNoiseLevelCategory (NoiseLevelCategory category);
	}
}
