namespace SoundCheckMono.Common
{
	/// <summary>
	/// Models a noise exposure that is calculated from periodic noise level samples
	/// during a run of a HearingCheck app.
	/// </summary>
	public interface INoiseExposure
	{
		void ScheduleNoiseExposureAlert ();
		
		/// <summary>
		/// Accumulated exposure built from the noise level samples.
		/// </summary>
		float NoiseExposureAmount {
			get;
			set;
		}
		
		bool NotificationScheduled {
			get;
			set;
		}
	}
}
