/*
 * Polls a noise level service on a fixed timer and pushes each reading to a meter view, reporting
 * the level category only when it changes. The constructor subscribes at once, so ticks start
 * then. Pause and Resume stop and start the service and gate the display under one lock, and
 * Dispose ends the subscription.
 */
using System;
using System.Threading;
using SoundCheckMono.Common.Android;

using System.Reactive.Subjects;
using System.Reactive.Linq;
namespace SoundCheckMono.Common
{
	/// <summary>
	/// View model for noise level meter.
	/// </summary>
	public class NoiseLevelMeterViewLogic : IDisposable
	{
		private readonly TimeSpan _refreshPeriod = TimeSpan.FromSeconds (0.21);
		private IObservable<int> _noiseLevelObservable;
		private bool _isPaused;
		private NoiseLevelCategory _category;
		private bool _isDisposed;
		private IDisposable _refreshObserver;

		public NoiseLevelMeterViewLogic (INoiseLevelMeterView view, INoiseLevelService noiseLevelService, Action<int> additionalNoiseLevelHandling)
		{
			View = view;
			NoiseLevelService = noiseLevelService;
			AdditionalNoiseLevelHandling = additionalNoiseLevelHandling;
			_refreshObserver = NoiseLevelsObservable.Subscribe (HandleNewLevel);
		}
		
		protected INoiseLevelMeterView View {
			get;
			private set;
		}
		
		protected INoiseLevelService NoiseLevelService {
			get;
			private set;
		}
		
		protected Action<int> AdditionalNoiseLevelHandling {
			get;
			private set;
		}
		
		public TimeSpan GetRefreshPeriod ()
		{
			return _refreshPeriod;
		}

		private object _pauseLock = new object ();

		public IObservable<int> NoiseLevelsObservable 
		{
			get
			{
				if (_noiseLevelObservable == null) {
					// Built once, on first access from the constructor, so ticks are delivered on
					// the SynchronizationContext that is current on the constructing thread; a
					// reading is taken every 0.21 seconds, even while paused.
					_noiseLevelObservable = Observable.Interval (this._refreshPeriod).ObserveOn (SynchronizationContext.Current).Select (n => this.GetNoiseLevel ());
				}
				return _noiseLevelObservable;
			}
		}

		public void Pause () 
		{
			lock (_pauseLock) {
				_isPaused = true;
				NoiseLevelService.Stop ();
			}
		}
		
		public void Resume () 
		{
			lock (_pauseLock) {
				_isPaused = false;
				NoiseLevelService.Start ();
			}
		}
		
		private int GetNoiseLevel ()
		{	
			int level = NoiseLevelService.GetCurrentNoiseLeveldBSPL ();
			Console.WriteLine ("Level: " + level);
			// Clamps to 50..200; for example, a reading of 30 gives 50 and a reading of 250 gives
			// 200.
			return Math.Min (Math.Max (50, level), 200);
		}
		
		private void HandleNewLevel (int level)
		{
			lock (_pauseLock) {
				// Readings that arrive while paused are dropped, though the service was still
				// queried for them.
				if (!_isPaused) {
					View.DisplayCurrentLevel (level);
					if (UpdateCategory (level)) {
						View.DisplayNoiseLevelCategory (_category);
					}
					if (AdditionalNoiseLevelHandling != null) {
						AdditionalNoiseLevelHandling (level);
					}
				}
			}
		}
		
		private bool UpdateCategory (int level)
		{
			// Levels below 70 fall through to Below70dB; for example, 85 fails every test down to
			// >= 80 and becomes Between80dBAnd90dB.
			NoiseLevelCategory newCategory = NoiseLevelCategory.Below70dB;
			
			if (level >= 130) {
				newCategory = NoiseLevelCategory.Above130dB;
			} else if (level >= 120) {
				newCategory = NoiseLevelCategory.Between120dBAnd130dB;
			} else if (level >= 110) {
				newCategory = NoiseLevelCategory.Between110dBAnd120dB;
			} else if (level >= 100) {
				newCategory = NoiseLevelCategory.Between100dBAnd110dB;			
			} else if (level >= 90) {
				newCategory = NoiseLevelCategory.Between90dBAnd100dB;
			} else if (level >= 80) {
				newCategory = NoiseLevelCategory.Between80dBAnd90dB;
			} else if (level >= 70) {
				newCategory = NoiseLevelCategory.Between70dBAnd80dB;
			}
			
			// The field starts as Unknown, which no level maps to, so the first reading always
			// reports its category.
			bool categoryChanged = _category != newCategory;
			_category = newCategory;
			return categoryChanged;
		}
		
		public void Dispose ()
		{
			Dispose (true);
			GC.SuppressFinalize (this);
		}
		
		protected virtual void Dispose (bool disposing)
		{
			if (_isDisposed) {
				return;
			}
			
			if (disposing) {
				// Only the timer subscription is disposed; the noise service passed in is neither
				// stopped nor disposed here.
				DisposeTimerObservers ();
			}
			
			_isDisposed = true;
		}
		
		private void DisposeTimerObservers ()
		{
			if (_refreshObserver != null) {
				_refreshObserver.Dispose ();
				_refreshObserver = null;
			}
		}

	}
}
