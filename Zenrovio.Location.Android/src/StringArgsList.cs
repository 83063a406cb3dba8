/*
 * Event data types carrying a single string or an array of strings.
 */
namespace Zenrovio.Location.Android
{
	using System;

	public class StringEventArgs : EventArgs
	{
		public string Value { get; set; }
	}

	public class StringArrayEventArgs : EventArgs
	{
		public string[] Values { get; set; }
	}
}
