using System;

namespace SoundCheckMono.AndroidApp
{
    /// <summary>
    /// The event location the device is at, and its event that is on now (null when none is).
    /// </summary>
    public class LocationInfo
    {
        public EventLocation Location { get; set; }

        public SoundCheckEvent CurrentEvent { get; set; }
    }

    /// <summary>
    /// CurrentLocationInfo is null when the device is at no event location.
    /// </summary>
    public class LocationEnteredEventArgs : EventArgs
    {
        public LocationInfo CurrentLocationInfo { get; set; }
    }
}
