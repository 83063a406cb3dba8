/*
 * Event data carrying the Id of one hearing screener result.
 */
using System;

namespace SoundCheckMono.AndroidApp
{
	public class TestSelectedEventArgs : EventArgs
	{
		public int Id { get; set; }
	}
}
