using Android.Locations;
using System;

namespace Zenrovio.Location.Android
{
    /// <summary>
    /// Location event arguments.
    /// </summary>
    public class LocationEventArgs : EventArgs
    {
        /// <summary>
        /// Gets or sets the location.
        /// </summary>
        public global::Android.Locations.Location Location { get; set; }

        /// <summary>
        /// Location is stored as given; a null location is passed through unchanged to handlers.
        /// </summary>
        public LocationEventArgs(global::Android.Locations.Location location) : base()
        {
            this.Location = location;
        }
    }
}
