using System;

namespace Zenrovio.Location.Android
{
    /// <summary>
    /// Possible Android location errors
    /// </summary>
    public enum AndroidLocationError
    {
        /// <summary>
        /// Handlers switch on these values, so appending keeps existing numeric values stable while
        /// inserting or reordering shifts them.
        /// </summary>
        InternalError,
		MustDownloadGooglePlayServices,
		CannotConnectToGooglePlayServices,
		TimedOut,
		CouldNotAddGeofence,
		CouldNotRemoveGeofence
    }

    /// <summary>
    /// Location error event arguments.
    /// </summary>
    public class LocationErrorEventArgs : EventArgs
    {
        public AndroidLocationError Error { get; set; }

        /// <summary>
        /// The error can be reassigned later because Error has a public setter.
        /// </summary>
        public LocationErrorEventArgs(AndroidLocationError error)
        {
            Error = error;
        }
    }
}
