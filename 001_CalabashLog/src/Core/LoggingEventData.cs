/*
 * Plain value holder for one log record: logger name, level, message, thread, time and exception
 * text.
 */
using System;
using Calabash.Log.Other;

namespace Calabash.Log.Core
{
	public struct LoggingEventData
	{
		public string LoggerName;
		public Level Level;
		public string Message;
		public string ThreadName;
		public DateTime TimeStamp;
		public string ExceptionString;
	}
}
