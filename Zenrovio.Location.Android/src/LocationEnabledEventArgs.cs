/*
 * Event data saying whether location is enabled; the value is set once at construction.
 */
using System;

namespace Zenrovio.Location.Android
{
    public class LocationEnabledEventArgs : EventArgs
    {
        public LocationEnabledEventArgs(bool value)
        {
            LocationEnabled = value;
        }
        public bool LocationEnabled { get; private set; }
    }
}
