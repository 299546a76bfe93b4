using System;
using Calabash.Log.Core;

namespace Calabash.Log.Util
{
	/// <summary>
	/// Carries one received logging event.
	/// </summary>
	public class LogReceivedEventArgs : EventArgs
	{
		public LogReceivedEventArgs(LoggingEvent loggingEvent)
		{
			LoggingEvent = loggingEvent;
		}

		public LoggingEvent LoggingEvent { get; private set; }
	}
}
