// Google Play services stand-in: availability of Play services on the stand-in device (its
// "playservices" setting), the error dialog that sends the user to the store, and the API client
// whose connection is delivered on the device's main (UI) looper.
using System;
using Android.App;
using Android.Content;
using Android.Gms.Common.Apis;
using Android.OS;
using StandIn;

namespace Android.Gms.Common
{
    public static class GooglePlayServicesUtil
    {
        const string MarketUrl = "market://details?id=com.google.android.gms";

        /// <summary>Success when the device has Play services, otherwise ServiceMissing.</summary>
        public static int IsGooglePlayServicesAvailable(Context context) =>
            Device.Settings.PlayServices ? ConnectionResult.Success : ConnectionResult.ServiceMissing;

        /// <summary>
        /// A dialog (not yet shown) that offers to get Play services from the store; null for Success.
        /// </summary>
        public static Dialog GetErrorDialog(int errorCode, Activity activity, int requestCode)
        {
            if (errorCode == ConnectionResult.Success)
                return null;
            return new AlertDialog.Builder(activity)
                .SetTitle("Google Play services")
                .SetMessage("This app needs Google Play services, which are missing from your device.")
                .SetPositiveButton("Get Google Play services", (sender, e) =>
                    activity.StartActivity(new Intent(Intent.ActionView).SetData(Android.Net.Uri.Parse(MarketUrl))))
                .Create();
        }
    }

    public class ConnectionResult : Java.Lang.Object
    {
        public const int Success = 0;
        public const int ServiceMissing = 1;

        readonly int _errorCode;

        internal ConnectionResult(int errorCode) { _errorCode = errorCode; }

        /// <summary>Always false: the stand-in offers no resolution flow.</summary>
        public bool HasResolution => false;

        /// <summary>Does nothing, as there is no resolution to start.</summary>
        public void StartResolutionForResult(Activity activity, int requestCode) { }
    }
}

namespace Android.Gms.Common.Apis
{
    /// <summary>An API a client can be built with (LocationServices.API, ActivityRecognition.API).</summary>
    public sealed class Api : Java.Lang.Object
    {
        internal Api() { }
    }

    public interface IResultCallback
    {
        void OnResult(Java.Lang.Object result);
    }

    /// <summary>The outcome of a Play services call: StatusCode 0 is success.</summary>
    public class Statuses : Java.Lang.Object
    {
        internal Statuses(int statusCode) { StatusCode = statusCode; }

        public int StatusCode { get; }
    }

    /// <summary>A call's result; the stand-in's calls complete at once, with success.</summary>
    public class PendingResult : Java.Lang.Object
    {
        readonly Statuses _status;

        internal PendingResult(Statuses status) { _status = status; }

        internal static PendingResult Succeeded() => new PendingResult(new Statuses(0));

        /// <summary>Calls callback.OnResult(status) on the UI looper.</summary>
        public void SetResultCallback(IResultCallback callback) => Device.Main.Post(() => callback.OnResult(_status));
    }

    public class GoogleApiClient : Java.Lang.Object
    {
        public interface IConnectionCallbacks
        {
            void OnConnected(Bundle connectionHint);
            void OnConnectionSuspended(int cause);
        }

        public interface IOnConnectionFailedListener
        {
            void OnConnectionFailed(ConnectionResult result);
        }

        readonly object _lock = new object();
        readonly IConnectionCallbacks _callbacks;
        readonly IOnConnectionFailedListener _failedListener;
        bool _connected, _connecting;
        int _attempt;

        GoogleApiClient(IConnectionCallbacks callbacks, IOnConnectionFailedListener failedListener)
        {
            _callbacks = callbacks;
            _failedListener = failedListener;
        }

        public bool IsConnected { get { lock (_lock) return _connected; } }
        public bool IsConnecting { get { lock (_lock) return _connecting; } }

        /// <summary>
        /// Connects on the UI looper: OnConnected(null) when the device has Play services, else
        /// OnConnectionFailed with ServiceMissing. Does nothing when connected or connecting.
        /// </summary>
        public void Connect()
        {
            int attempt;
            lock (_lock)
            {
                if (_connected || _connecting)
                    return;
                _connecting = true;
                attempt = ++_attempt;
            }
            Device.Main.Post(() =>
            {
                bool available = Device.Settings.PlayServices;
                lock (_lock)
                {
                    if (attempt != _attempt || !_connecting)
                        return;
                    _connecting = false;
                    _connected = available;
                }
                if (available)
                    _callbacks?.OnConnected(null);
                else
                    _failedListener?.OnConnectionFailed(new ConnectionResult(ConnectionResult.ServiceMissing));
            });
        }

        /// <summary>
        /// Ends the connection (or a pending connect) and drops this client's location listeners.
        /// Geofences and activity updates, registered with pending intents, stay.
        /// </summary>
        public void Disconnect()
        {
            lock (_lock)
            {
                _attempt++;
                _connected = _connecting = false;
            }
            Android.Gms.Location.PlayServicesProcess.RemoveListeners(this);
        }

        public class Builder : Java.Lang.Object
        {
            readonly IConnectionCallbacks _callbacks;
            readonly IOnConnectionFailedListener _failedListener;

            public Builder(Context context, IConnectionCallbacks connectedListener, IOnConnectionFailedListener connectionFailedListener)
            {
                _callbacks = connectedListener;
                _failedListener = connectionFailedListener;
            }

            public Builder AddApi(Api api) => this;

            public GoogleApiClient Build() => new GoogleApiClient(_callbacks, _failedListener);
        }
    }
}
