/*
 * Event data carrying one ListeningType value from the shared test logic.
 */
using System;

namespace SoundCheckMono.AndroidApp
{
	public class ListeningTypeEventArgs : EventArgs
	{
		public HearingTestLogic_MonoTouch.ListeningType ListeningType { get; set; }
	}
}
