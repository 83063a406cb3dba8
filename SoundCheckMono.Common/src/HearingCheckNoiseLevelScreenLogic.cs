using System;

namespace SoundCheckMono.Common {
	
    /// <summary>
    /// Logic for a HearingCheckNoiseLevelScreen. Contains display logic that decides when and how a NoiseLevelMeter should be displayed based on the decibel levels that it reads. 
    /// Interfaces with a NoiseLevelMeterViewLogic.
    /// </summary>
	public class HearingCheckNoiseLevelScreenLogic : IDisposable {

        /// <summary>
        /// Value at or above which the meter should be displayed in a "too loud" state.
        /// </summary>
		private const int TooLoudLevel = 90;
		
		private bool _isTooLoud;
		private bool _isDisposed;
		
		public HearingCheckNoiseLevelScreenLogic(IHearingCheckNoiseLevelScreen view, INoiseLevelService noiseLevelService) {
            View = view;
            MeterViewLogic = new NoiseLevelMeterViewLogic(view, noiseLevelService, HandleNewLevel);
			// Metering starts in the constructor, so level callbacks can arrive before the caller
			// does anything else.
			Resume();
		}

		protected IHearingCheckNoiseLevelScreen View { get; private set; }
		
        protected NoiseLevelMeterViewLogic MeterViewLogic { get; private set; }

		public void Pause() {
            MeterViewLogic.Pause();
		}
		
		public void Resume() {
            MeterViewLogic.Resume();
		}
		
		private void HandleNewLevel(int level) {

			// The view is only told about changes. It sees nothing until the level first reaches
			// 90 or more, because the initial state is "not too loud".
			if (UpdateIsTooLoud(level)) {
				View.DisplayNoiseLevelIsTooLoud(_isTooLoud);
			}
		}
		
		private bool UpdateIsTooLoud(int level) {

			var oldTooLoud = _isTooLoud;
			// 90 itself counts as too loud.
			_isTooLoud = level >= TooLoudLevel;
			
			return oldTooLoud!=_isTooLoud;
		}

		#region IDisposable Implementation

		public void Dispose() {

			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing) {

			if(_isDisposed) {
				return;
			}

			if (disposing) {
                if (MeterViewLogic != null) {
                    MeterViewLogic.Dispose();
                    // The field is cleared after disposal, so calling Pause or Resume afterwards
                    // throws NullReferenceException.
                    MeterViewLogic = null;
                }
			}

			_isDisposed = true;
		}

		#endregion
	}
}
