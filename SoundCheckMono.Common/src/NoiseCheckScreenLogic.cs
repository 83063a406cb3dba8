/*
 * Turns each noise reading from the NoiseLevelMeterViewLogic callback into screen updates: a
 * running peak level, a warning message held for about two seconds, and a growing exposure total
 * that schedules an alert. HandleNewLevel raises the peak, pushes a warning into a short history
 * window and adds to the shared INoiseExposure. Pause and Resume pass through to the meter logic,
 * and Dispose releases it once.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SoundCheckMono.Common {
    /// <summary>
    /// Logic for the <seealso cref="INoiseCheckScreen"/>.
    /// 
    /// This converts raw levels into peak levels and warning messages without
    /// the need for the screen itself to handle the translation, and keeps track
    /// of the accumulated noise exposure.
    /// </summary>
	public class NoiseCheckScreenLogic : IDisposable {

        /// <summary>
        /// Time span representing how long a given warning should remain on the screen.
        /// </summary>
        private readonly TimeSpan _warningSustain = TimeSpan.FromSeconds(2);

		/// <summary>
		/// Cached window length in readings; zero means it has not been computed yet.
		/// </summary>
		private int _warningHistoryMaxLength;
		
		private int _peakLevel;
		private Queue<NoiseLevelWarning> _warningHistory = new Queue<NoiseLevelWarning>();
		private NoiseLevelWarning _warning;
		
		private bool _isDisposed;

        public NoiseCheckScreenLogic(INoiseCheckScreen view, INoiseLevelService noiseLevelService, INoiseExposure noiseExposure) {
            View = view;
            MeterViewLogic = new NoiseLevelMeterViewLogic(view, noiseLevelService, HandleNewLevel);
            NoiseExposure = noiseExposure;
        }

        protected INoiseCheckScreen View { get; set; }
        private INoiseExposure NoiseExposure { get; set; }
        protected NoiseLevelMeterViewLogic MeterViewLogic { get; private set; }

		public void Pause() {
            MeterViewLogic.Pause();
		}
		
		public void Resume() {
            MeterViewLogic.Resume();
		}
		
		/// <summary>
		/// Converts the two-second sustain into a reading count, adding 0.5 before truncating so it
		/// rounds to nearest: a 0.25 s refresh gives 8.5, so 8 readings, and a 0.3 s refresh gives
		/// about 7.17, so 7. A result that truncates to zero is recomputed on every call.
		/// </summary>
		private int WarningHistoryMaxLength {
			get {
				if(_warningHistoryMaxLength == 0) {
                    var warningHistoryMaxLengthDouble = _warningSustain.TotalSeconds / MeterViewLogic.GetRefreshPeriod().TotalSeconds + 0.5;
					_warningHistoryMaxLength = (int)warningHistoryMaxLengthDouble;
				}
				return _warningHistoryMaxLength;
			}
		}
		
		private void HandleNewLevel(int level) {

			if (UpdatePeakLevel(level)) {
				View.DisplayPeakLevel(_peakLevel);
			}

			var warning = GetWarningForLevel(level);
			_warningHistory.Enqueue(warning);

			while(_warningHistory.Count > WarningHistoryMaxLength) {
				_warningHistory.Dequeue();
			}
			
			// Max takes the warning with the largest enum value still in the window, so a warning
			// stays chosen until later readings push it out.
			warning = _warningHistory.ToArray().Max();

			// The view is told only when the chosen warning changes, not on every reading.
			if(_warning != warning) {
				_warning = warning;
				SendWarningText(_warning);
			}

			// After an alert is scheduled, exposure stops accumulating until something else clears
			// NotificationScheduled.
			if (!NoiseExposure.NotificationScheduled) {
				DetermineNoiseExposure(level);
			}
		}

		private void DetermineNoiseExposure(int level) {
			// Only readings strictly above 90 add 0.21, so exactly 90 adds nothing even though it
			// yields a warning. Passing 180 takes 858 such readings, since 180 / 0.21 is about
			// 857.1; then the total resets to zero.
			if (level > 90) {
				NoiseExposure.NoiseExposureAmount += 0.21f;	
			}

			if (NoiseExposure.NoiseExposureAmount > 180.0f ) {
				NoiseExposure.ScheduleNoiseExposureAlert();
				NoiseExposure.NotificationScheduled = true;
				NoiseExposure.NoiseExposureAmount = 0.0f;
			}
		}
		
		/// <summary>
		/// The peak starts at zero and only rises, so this returns true only for a new maximum;
		/// readings at or below zero never change it.
		/// </summary>
		private bool UpdatePeakLevel(int level) {

			var oldPeakLevel = _peakLevel;
			_peakLevel = Math.Max(_peakLevel, level);
			
			return _peakLevel!=oldPeakLevel;
		}

		private void SendWarningText(NoiseLevelWarning warning) {

			string warningText = null;

			// Normal has no case, so its text stays null and null is passed to the view.
			switch(warning) {
			case NoiseLevelWarning.RiskOfEventualDamage:
				warningText = Strings.Warning80;
				break;
			case NoiseLevelWarning.RiskOfDamageIn4Hours:
				warningText = Strings.Warning90;
				break;
			case NoiseLevelWarning.RiskOfDamageIn2Hours:
				warningText = Strings.Warning100;
				break;
			case NoiseLevelWarning.RiskOfDamageIn30Minutes:
				warningText = Strings.Warning110;
				break;
			case NoiseLevelWarning.RiskOfDamageIn15Minutes:
				warningText = Strings.Warning120;
				break;
			case NoiseLevelWarning.RiskOfImmediateDamage:
				warningText = Strings.Warning130;
				break;
			}

			View.DisplayNoiseLevelWarning(warningText);
		}
		
		/// <summary>
		/// Bands are checked from the highest down, so 95 gives RiskOfDamageIn4Hours and 79 gives
		/// Normal.
		/// </summary>
		private NoiseLevelWarning GetWarningForLevel(int level) {
			
			if (level >= 130) {
				return NoiseLevelWarning.RiskOfImmediateDamage;
			}
			if (level >= 120) {
				return NoiseLevelWarning.RiskOfDamageIn15Minutes;
			}
			if (level >= 110) {
				return NoiseLevelWarning.RiskOfDamageIn30Minutes;
			}
			if (level >= 100) {
				return NoiseLevelWarning.RiskOfDamageIn2Hours;
			}
			if (level >= 90) {
				return NoiseLevelWarning.RiskOfDamageIn4Hours;
			}
			if (level >= 80) {
				return NoiseLevelWarning.RiskOfEventualDamage;
			}
			return NoiseLevelWarning.Normal;	
		}

		#region IDisposable Implementation

		public void Dispose() {

			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Repeated calls return early; the meter logic is disposed only on the Dispose path.
		/// </summary>
		protected virtual void Dispose(bool disposing) {

			if(_isDisposed)  {
				return;
			}

			if (disposing) {
				if (MeterViewLogic != null) {
                    MeterViewLogic.Dispose();
					MeterViewLogic = null;
				}
			}

			_isDisposed = true;
		}

		#endregion
	}
}
