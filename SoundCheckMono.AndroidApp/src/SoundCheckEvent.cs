using System;
using System.Collections.Generic;
using Android.Graphics;

namespace SoundCheckMono.AndroidApp
{
    /// <summary>
    /// An event held at an event location, with the texts and picture shown during it.
    /// </summary>
    public class SoundCheckEvent
    {
        public string EventName { get; set; }

        public string Header { get; set; }

        public string Description { get; set; }

        public string DetailedDescription { get; set; }

        public string Footer { get; set; }

        public DateTime StartTime { get; set; }

        public DateTime EndTime { get; set; }

        /// <summary>
        /// The event's picture, a PNG in base64.
        /// </summary>
        public string Image { get; set; }

        /// <summary>
        /// True while now lies between the event's start and end.
        /// </summary>
        public bool IsValidEvent()
        {
            var now = DateTime.UtcNow;
            return StartTime.ToUniversalTime() <= now && now <= EndTime.ToUniversalTime();
        }

        /// <summary>
        /// Null when the event has no picture.
        /// </summary>
        public Bitmap GetEventImage()
        {
            if (string.IsNullOrEmpty(Image))
            {
                return null;
            }

            var bytes = Convert.FromBase64String(Image);
            return BitmapFactory.DecodeByteArray(bytes, 0, bytes.Length);
        }
    }

    /// <summary>
    /// A place with a circle around it, in metres, where events are held.
    /// </summary>
    public class EventLocation
    {
        public string LocationName { get; set; }

        public double Latitude { get; set; }

        public double Longitude { get; set; }

        public double RadiusInMeters { get; set; }

        public List<SoundCheckEvent> Events { get; set; } = new List<SoundCheckEvent>();
    }
}
