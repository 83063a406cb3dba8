/*
 * Declares shared enumerations for ears, frequency bands, listening gear and settings, test kinds
 * and internal progress states.
 */
using SoundCheckMono.Common;

namespace HearingTestLogic_MonoTouch
{
	/// <summary>
	/// Stored as each tone row's Pan and matched back on reading, so renumbering would misassign
	/// saved ears.
	/// </summary>
	public enum Side
    {
		Left = 0,
		Right = 1
	}

	public enum FrequencyBand
	{
		Low = 0,
		Medium = 1,
		High = 2
    }

	public enum ListeningType
	{
		EarBuds = 0,
		Headphones = 1
	}

	public enum ListeningEnvironment
	{
		ChildrensVoices = 0,
		GroupSettings = 1,
		Conversations = 2,
		Whispering = 3
    }

	public enum TestType
    {
		Simple = 0,
		Enhanced = 1
    }
	
	internal enum TestStatus
	{
		InProgress = 0,
		Paused = 1,
		Stopped = 2,
		Complete = 3
	}
	
	internal enum ToneTestStatus
    {
		NotComplete = 0,
		Complete = 1
	}

	internal enum TouchStatus
    {
		NotDetected = 0,
		Detected = 1
	}
}
