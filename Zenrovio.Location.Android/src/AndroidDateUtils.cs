/*
 * Converts between Unix-epoch millisecond timestamps, as Android uses, and DateTime; values read
 * back come out in local time.
 */
using System;

namespace Zenrovio.Location.Android
{
	public static class AndroidDateUtils
	{
		public static DateTime FromAndroidDate (long time)
		{
			DateTime d = new System.DateTime (1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
			d = d.AddMilliseconds (time);
			d = d.ToLocalTime ();
			return d;
		}

		public static long ToAndroidDate (DateTime time)
		{
			// Local or Unspecified inputs are shifted to UTC first, so the difference counts true
			// epoch milliseconds.
			time = time.ToUniversalTime ();
			DateTime d = new System.DateTime (1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
			return (long)(time - d).TotalMilliseconds;
		}
	}
}
