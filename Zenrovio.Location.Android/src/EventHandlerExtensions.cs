using System;

namespace Zenrovio.Location.Android
{
	/// <summary>
	/// Raises an event only when it has handlers, so callers need no null check.
	/// </summary>
	public static class EventHandlerExtensions
	{
		public static void SafeInvoke<T>(this EventHandler<T> handler, object sender, T args)
		{
			if (handler != null)
			{
				handler(sender, args);
			}
		}
	}
}
