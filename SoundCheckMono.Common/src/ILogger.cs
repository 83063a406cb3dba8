/*
 * Contract for recording named events, with optional text or numeric data, and screen views.
 */
namespace SoundCheckMono.Common
{
	public interface ILogger
	{
		void LogEvent(string category, string name, string stringData = null, double? numericData = null);

		void LogScreen(string screenName);
	}
}
