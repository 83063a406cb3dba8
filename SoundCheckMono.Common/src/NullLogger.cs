/*
 * Writes each logged event or screen view to the console as one formatted line of text.
 */
using System;

namespace SoundCheckMono.Common
{
	public class NullLogger : ILogger
	{
		public void LogEvent(string category, string name, string stringData = null, double? numericData = null)
		{
			// A null stringData or numericData prints as empty text between the quotes.
			Console.WriteLine("Event: category = '{0}', name = '{1}', stringData = '{2}', numericData = '{3}'",
				category, name, stringData, numericData);
		}

		public void LogScreen(string screenName)
		{
			Console.WriteLine("Screen: screenName = '" + screenName + "'");
		}
	}
}
