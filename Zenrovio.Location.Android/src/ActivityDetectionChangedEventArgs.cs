using Android.Gms.Location;
using Android.OS;
using System;

namespace Zenrovio.Location.Android
{
    /// <summary>
    /// DetectedActivity holds the raw activity type code from Play Services, not a DetectedActivity
    /// object.
    /// </summary>
    public class ActivityDetectionChangedEventArgs : EventArgs
    {
        public int DetectedActivity { get; set; }
    }

    /// <summary>
    /// Each check is an exact match on one activity type code. A code that matches none of these,
    /// such as walking, running or tilting, makes every helper return false.
    /// </summary>
    public static class ActivityDetectionHelpers
    {

        /// <summary>
        /// Checks if the activity detected is IN_VEHICLE
        /// </summary>
        /// <param name="detectionNumber"></param>
        /// <returns></returns>
        public static bool IsInCar(int detectionNumber)
		{
			return (detectionNumber == DetectedActivity.InVehicle);
		}

        /// <summary>
        /// Checks if the activity detected is STILL
        /// </summary>
        /// <param name="detectionNumber"></param>
        /// <returns></returns>
        public static bool IsStill(int detectionNumber)
		{
			return (detectionNumber == DetectedActivity.Still);
		}

        /// <summary>
        /// Checks if the activity detected is FOOT
        /// </summary>
        /// <param name="detectionNumber"></param>
        /// <returns></returns>
        public static bool IsOnFoot(int detectionNumber)
		{
			// Only the generic on-foot code matches; the separate walking and running codes do
			// not.
			return (detectionNumber == DetectedActivity.OnFoot);
		}

        /// <summary>
        /// Checks if the activity detected is ON_BICYCLE
        /// </summary>
        /// <param name="detectionNumber"></param>
        /// <returns></returns>
        public static bool IsOnBike(int detectionNumber)
		{
			return (detectionNumber == DetectedActivity.OnBicycle);
		}

        /// <summary>
        /// Checks if the activity detected is UNKNOWN
        /// </summary>
        /// <param name="detectionNumber"></param>
        /// <returns></returns>
        public static bool IsUnknown(int detectionNumber)
		{
			return (detectionNumber == DetectedActivity.Unknown);
		}
	}
}
