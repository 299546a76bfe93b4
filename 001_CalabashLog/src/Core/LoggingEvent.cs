namespace Calabash.Log.Core
{
	/// <summary>
	/// A logging event, made from the data that an appender reads.
	/// </summary>
	public class LoggingEvent
	{
		public LoggingEvent(LoggingEventData data)
		{
			Data = data;
		}

		public LoggingEventData Data { get; private set; }
	}
}
