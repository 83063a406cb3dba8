/*
 * Implements the logging interface, taking an Android Context and a tracking identifier when
 * constructed, with event and screen methods matching the interface.
 */
using Android.Content;

namespace SoundCheckMono.Common
{
	public class GoogleAnalyticsLogger : ILogger
	{
		public GoogleAnalyticsLogger(Context context, string trackingId)
		{
		}

		public void LogEvent(string category, string name, string stringData = null, double? numericData = null)
		{
		}

		public void LogScreen(string screenName)
		{
		}
	}
}
