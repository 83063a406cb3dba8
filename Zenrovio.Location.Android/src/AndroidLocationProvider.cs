/*
 * Wraps a GoogleApiClient with the location and activity recognition APIs. It feeds fused location
 * updates to a callback and reports failures through an error callback. The constructor starts
 * connecting at once. Requests made before the connection completes (start listening, geofence
 * adds and removals, remove-all) are held in the pending fields and replayed by OnConnected.
 * Geofence ids stay in lists guarded by two static locks until Play services reports success; then
 * they are dropped and the success callbacks run. An optional timer raises TimedOut when no
 * location arrives in time.
 */
using Android.Gms.Common.Apis;
using Android.Content;
using Android.Gms.Location;
using Android.OS;
using System;
using System.Timers;
using Android.App;
using Android.Util;
using Android.Runtime;
using System.Collections.Generic;
using ActivityRecognition = Android.Gms.Location.ActivityRecognition;

namespace Zenrovio.Location.Android
{
	public class AndroidLocationProvider : Java.Lang.Object, ILocationListener, GoogleApiClient.IConnectionCallbacks, GoogleApiClient.IOnConnectionFailedListener, IResultCallback
	{
		const string Tag = "AndroidLocationProvider";
		Context _context;
		GoogleApiClient _locationClient;
		LocationRequest _locationRequest;
		Action<global::Android.Locations.Location> _positionUpdated = null;
		Action<AndroidLocationError> _errorCallback;
		Action<string[]> _geofenceRegistrationSucceeded;
		Action<string[]> _geofenceUnregistrationSucceeded;
		/// <summary>
		/// Exists only when a timeout was passed to the constructor; otherwise every timer helper
		/// does nothing.
		/// </summary>
		Timer _timer;
		int? _timeout;
		bool _listening;
		/// <summary>
		/// The activity recognition update interval, in milliseconds.
		/// </summary>
		const long ActivityRecognitionTime = 5000;
		/// <summary>
		/// These locks are static, so they serialize queue access across all provider instances,
		/// not just this one.
		/// </summary>
		static object _addLock = new object();
		static object _removeLock = new object();

		List<IGeofence> _pendingGeofenceToAdd;
		List<string> _pendingGeofenceToRemove;
		bool _pendingRemoveAll;
		/// <summary>
		/// Stays true while updates are wanted. This lets OnConnected start them after a
		/// connection, or again after a reconnect.
		/// </summary>
		bool _pendingStartListening;

		/// <summary>
		/// The request code passed to StartResolutionForResult, which the activity gets back with
		/// the resolution's result.
		/// </summary>
		const int ConnectionFailureResolutionRequest = 9000;

		public AndroidLocationProvider(Context context, Action<global::Android.Locations.Location> positionUpdated, Action<AndroidLocationError>  errorCallback, int? timeoutInSeconds, Action<string[]> geofenceRegistrationSucceeded = null, Action<string[]> geofenceUnregistrationSucceeded = null)
		{
			_context = context;
			_positionUpdated = positionUpdated;
			_errorCallback = errorCallback;
			_geofenceRegistrationSucceeded = geofenceRegistrationSucceeded;
			_geofenceUnregistrationSucceeded = geofenceUnregistrationSucceeded;
			_timeout = timeoutInSeconds;
			_listening = false;

			_locationClient = new GoogleApiClient.Builder(context, this, this)
				.AddApi(LocationServices.API)
				.AddApi(ActivityRecognition.API)
				.Build();

			if (_timeout.HasValue)
			{
				// The timeout is in seconds and the timer takes milliseconds, so 30 becomes 30000.
				// The timer stays disabled until it is started.
				_timer = new System.Timers.Timer(_timeout.Value * 1000);
				_timer.Elapsed += HandleElapsed;
				_timer.Enabled = false;
			}

			_pendingGeofenceToAdd = new List<IGeofence>();
			_pendingGeofenceToRemove = new List<string>();
			Connect();
		}

		void Connect()
		{
			// Skips the call while a connection attempt is already in progress. The outcome
			// arrives through OnConnected or OnConnectionFailed.
			if (_locationClient != null && _locationClient.IsConnecting == false)
			{
				_locationClient.Connect();
			}
		}

		public void StartListeningForUpdates()
		{
			// Set before the checks, so that if the client is not yet connected, OnConnected
			// replays this call.
			_pendingStartListening = true;

			if (_listening)
			{
				return;
			}

			if (_locationClient != null && _locationClient.IsConnected)
			{
				_listening = true;
				_locationRequest = new LocationRequest();
				_locationRequest.SetPriority(LocationRequest.PriorityHighAccuracy);

				// Asks for updates every 200 ms at high accuracy, and no faster.
				_locationRequest.SetFastestInterval(200);
				_locationRequest.SetInterval(200);
				LocationServices.FusedLocationApi.RequestLocationUpdates(_locationClient, _locationRequest, this);
				StartTimerIfNecessary();
				return;
			}

			// While a connection is still in progress this returns silently, and the pending flag
			// lets OnConnected retry. It reports an error only when there is no client or no
			// connection attempt under way.
			if (_locationClient == null || _locationClient.IsConnecting == false)
			{
				InvokeError(AndroidLocationError.InternalError);
			}
		}

		public void StopListeningForUpdates()
		{
			// A stop before the client connects cancels the start that OnConnected would replay.
			_pendingStartListening = false;
			if (_listening)
			{
				LocationServices.FusedLocationApi.RemoveLocationUpdates(_locationClient, this);
				StopTimerIfNecessary();
				_listening = false;
			}
		}

		/// <summary>
		/// Returns null when not connected. The fused API's last location can also be null.
		/// </summary>
		public global::Android.Locations.Location ForceLocationUpdate()
		{
			if (_locationClient != null && _locationClient.IsConnected)
			{
				return LocationServices.FusedLocationApi.GetLastLocation(_locationClient);
			}
			return null;
		}

		/// <summary>
		/// Disposes the timer first so it cannot fire during teardown. Location updates are removed
		/// only if connected; activity detection checks that itself. Clearing the callbacks
		/// afterwards silences any late events.
		/// </summary>
		public void DisconnectAndDispose()
		{
			if (_timer != null)
			{
				_timer.Dispose();
			}

			if (_locationClient != null && (_locationClient.IsConnected || _locationClient.IsConnecting))
			{
				if (_locationClient.IsConnected)
				{
					LocationServices.FusedLocationApi.RemoveLocationUpdates(_locationClient, this);
				}
				DisableActivityDetection();
				_locationClient.Disconnect();
				_locationClient.Dispose();
			}
			_errorCallback = null;
			_positionUpdated = null;
			_listening = false;
		}

		/// <summary>
		/// System.Timers raises Elapsed on a thread-pool thread, so the error callback runs off the
		/// main thread.
		/// </summary>
		void HandleElapsed(object sender, ElapsedEventArgs e)
		{
			InvokeError(AndroidLocationError.TimedOut);
		}

		#region ILocationListener implementation

		public void OnLocationChanged(global::Android.Locations.Location location)
		{
			// A null location restarts the timeout with its full interval. A real location stops
			// the countdown.
			if (location == null)
			{
				StartTimerIfNecessary();
			}
			else
			{
				StopTimerIfNecessary();
			}
			if (_positionUpdated != null)
			{
				_positionUpdated.Invoke(location);
			}
		}

		#endregion

		#region IConnectionCallbacks implementation
		public void OnConnected(Bundle connectionHint)
		{
			// Right after connecting, hands over the last known location if there is one. Without
			// a position callback, it starts the timeout timer instead.
			if (_positionUpdated != null && _locationClient != null && _locationClient.IsConnected)
			{
				var location = LocationServices.FusedLocationApi.GetLastLocation(_locationClient);
				if (location != null)
				{
					_positionUpdated.Invoke(location);
				}

			}
			else if (_locationClient != null && _timer != null)
			{
				_timer.Enabled = true;
				_timer.Start();
			}

			EnableActivityDetection();

			// Cleared before the call because StartListeningForUpdates sets it again.
			if (_pendingStartListening)
			{
				_pendingStartListening = false;
				StartListeningForUpdates();
			}

			// Replays queued work in a fixed order: listening, geofence adds, id removals, then
			// remove-all.
			if (_pendingGeofenceToAdd.Count > 0)
			{
				AddPendingGeofence();
			}

			if (_pendingGeofenceToRemove.Count > 0)
			{
				RemovePendingGeofence();
			}

			if (_pendingRemoveAll)
			{
				_pendingRemoveAll = false;
				RemoveAllGeofences();
			}
		}
	
		/// <summary>
		/// This reads _locationClient without a null check, so it relies on the client built in the
		/// constructor.
		/// </summary>
		void EnableActivityDetection()
		{
			if (_locationClient.IsConnected)
			{
				ActivityRecognition.ActivityRecognitionApi.RequestActivityUpdates(
					_locationClient,
					ActivityRecognitionTime,
					ActivityDetectionService.GetPendingIntent()
				);
			}
		}

		public void DisableActivityDetection()
		{
			if (_locationClient == null || _locationClient.IsConnected == false)
			{
				return;
			}

			ActivityRecognition.ActivityRecognitionApi.RemoveActivityUpdates(
				_locationClient,
				ActivityDetectionService.GetPendingIntent()
			);
		}

		public void OnDisconnected()
		{
			_listening = false;
			// A disconnection is reported to the caller as TimedOut.
			InvokeError(AndroidLocationError.TimedOut);
		}

		#endregion

		#region IOnConnectionFailedListener implementation
		public void OnConnectionFailed(global::Android.Gms.Common.ConnectionResult result)
		{
			// Launching a resolution needs an Activity context. After launching it, the caller is
			// told to expect a Play services update.
			if (result.HasResolution && _context is Activity)
			{
				try
				{
					result.StartResolutionForResult((Activity)_context, ConnectionFailureResolutionRequest);
					_errorCallback.Invoke(AndroidLocationError.MustDownloadGooglePlayServices);
				}
				catch (IntentSender.SendIntentException e)
				{
					Log.Error(Tag, "Error trying to connect to play services: " + e);
					InvokeError(AndroidLocationError.CannotConnectToGooglePlayServices);
				}
			}
			else
			{
				InvokeError(AndroidLocationError.CannotConnectToGooglePlayServices);
			}
		}
		#endregion

		/// <summary>
		/// With restart, the interval is reset to the full timeout, so the countdown begins again
		/// from zero.
		/// </summary>
		void StartTimerIfNecessary(bool restart = true)
		{
			if (_timer != null)
			{
				if (restart)
				{
					_timer.Interval = _timeout.Value * 1000;
				}
				_timer.Enabled = true;
				_timer.Start();
			}
		}

		void StopTimerIfNecessary()
		{
			if (_timer != null)
			{
				_timer.Stop();
			}
		}

		#region IResultCallback implementation

		/// <summary>
		/// On success, each acknowledged id leaves the pending add queue so later batches do not
		/// resend it. On failure the queue is kept and an error is raised.
		/// </summary>
		public void OnAddGeofencesResult(int statusCode, string[] geofenceRequestIds)
		{
			if (statusCode == GeofenceStatusCodes.Success)
			{
				lock (_addLock)
				{				
					foreach (var id in geofenceRequestIds)
					{
						_pendingGeofenceToAdd.RemoveAll(x => x.RequestId == id);
					}
				}

				InvokeRegistrationSuccess(geofenceRequestIds);
				return;
			}

			InvokeError(AndroidLocationError.CouldNotAddGeofence);
		}

		/// <summary>
		/// A remove-all clears every queued id removal and reports success with an empty id array.
		/// </summary>
		public void OnRemoveGeofencesByPendingIntentResult(int statusCode, PendingIntent pendingIntent)
		{
			if (statusCode != GeofenceStatusCodes.Success)
			{
				InvokeError(AndroidLocationError.CouldNotRemoveGeofence);
				return;
			}

			lock (_removeLock)
			{
				_pendingGeofenceToRemove.Clear();
				InvokeUnregistrationSuccess(new string[0]);
			}
		}

		public void OnRemoveGeofencesByRequestIdsResult(int statusCode, string[] geofenceRequestIds)
		{
			if (statusCode != GeofenceStatusCodes.Success)
			{
				InvokeError(AndroidLocationError.CouldNotRemoveGeofence);
				return;
			}

			lock (_removeLock)
			{
				foreach (var id in geofenceRequestIds)
				{
					// Drops every queued copy of each acknowledged id, including duplicates.
					_pendingGeofenceToRemove.RemoveAll(x => x == id);
				}

				InvokeUnregistrationSuccess(geofenceRequestIds);
			}
		}

		public void AddGeofence(double lat, double lon, string id)
		{
			lock (_addLock)
			{
				// The region is queued under the lock. If the client is connected, the whole queue
				// is sent at once, including any earlier entries not yet acknowledged; otherwise
				// OnConnected sends it.
				_pendingGeofenceToAdd.Add(AndroidGeofenceHelpers.CreateRegion(lat,lon, id));
			}

			if (_locationClient.IsConnected)
			{
				AddPendingGeofence();
			}
		}

		void AddPendingGeofence()
		{
			lock (_addLock)
			{
				var req = new GeofencingRequest.Builder()
					.AddGeofences(_pendingGeofenceToAdd)
				.Build();

				LocationServices.GeofencingApi.AddGeofences(_locationClient, req, AndroidGeofenceHelpers.GetGeofencePendingIntent())
					.SetResultCallback(this);
			}
		}
			
		public void RemoveGeofence(string key)
		{
			lock (_removeLock)
			{
				_pendingGeofenceToRemove.Add(key);
			}

			if (_locationClient.IsConnected)
			{
				RemovePendingGeofence();
			}
		}

		void RemovePendingGeofence()
		{
			lock (_removeLock)
			{
				// The array fixes the ids sent in this request, so the callback reports exactly
				// those even if the queue changes in the meantime.
				var ids = _pendingGeofenceToRemove.ToArray();
				LocationServices.GeofencingApi.RemoveGeofences(_locationClient, ids)
					.SetResultCallback(new StatusCallback(status => OnRemoveGeofencesByRequestIdsResult(status, ids)));
			}
		}

		public void RemoveAllGeofences()
		{
			if (_locationClient.IsConnected)
			{
				var intent = AndroidGeofenceHelpers.GetGeofencePendingIntent();
				LocationServices.GeofencingApi.RemoveGeofences(_locationClient, intent)
					.SetResultCallback(new StatusCallback(status => OnRemoveGeofencesByPendingIntentResult(status, intent)));
				return;
			}

			// When not connected, the request waits as a flag that OnConnected acts on.
			_pendingRemoveAll = true;
		}



		#endregion

		void InvokeError(AndroidLocationError error)
		{
			if (_errorCallback != null)
			{
				_errorCallback.Invoke(error);
			}
		}

		void InvokeRegistrationSuccess(string[] ids)
		{
			if (_geofenceRegistrationSucceeded != null)
			{
				_geofenceRegistrationSucceeded.Invoke(ids);
			}
		}

		void InvokeUnregistrationSuccess(string[] ids)
		{
			if (_geofenceUnregistrationSucceeded != null)
			{
				_geofenceUnregistrationSucceeded.Invoke(ids);
			}
		}

		public void OnConnectionSuspended(int cause)
		{
		}

		/// <summary>
		/// Used as the callback for AddGeofences only. The ids it reports are read from the add
		/// queue when the result arrives.
		/// </summary>
		public void OnResult(Java.Lang.Object result)
		{
			// The result of AddGeofences, which sent the whole queue.
			OnAddGeofencesResult(((Statuses)result).StatusCode, _pendingGeofenceToAdd.ConvertAll(g => g.RequestId).ToArray());
		}

		/// <summary>Hands a remove request's status to its own handler.</summary>
		class StatusCallback : Java.Lang.Object, IResultCallback
		{
			/// <summary>
			/// Receives the status code of the remove request this callback was attached to.
			/// </summary>
			readonly Action<int> _handler;

			public StatusCallback(Action<int> handler)
			{
				_handler = handler;
			}

			public void OnResult(Java.Lang.Object result)
			{
				_handler(((Statuses)result).StatusCode);
			}
		}
	}
}
