/*
 * Shows the least setup the logging types need: an appender that writes each event's data as one
 * console line, and a Main that builds one Info event, hands it to that appender and then closes
 * it.
 */
using System;
using System.Threading;
using Calabash.Log.Core;
using Calabash.Log.Inerface;
using Calabash.Log.Other;

namespace Calabash.Log.Example
{
	/// <summary>
	/// An appender that prints each event to the console.
	/// </summary>
	class ConsoleAppender : IAppender
	{
		public string Name { get; set; }

		public void Close()
		{
		}

		public void DoAppend(LoggingEvent loggingEvent)
		{
			LoggingEventData data = loggingEvent.Data;
			// HH gives 24-hour time; the fields print in the order time, thread id, level name,
			// logger and message.
			Console.WriteLine("{0:yyyy-MM-dd HH:mm:ss} [{1}] {2} {3}: {4}", data.TimeStamp, data.ThreadName, data.Level, data.LoggerName, data.Message);
		}
	}

	class Program
	{
		static void Main(string[] args)
		{
			IAppender appender = new ConsoleAppender { Name = "console" };
			LoggingEventData data = new LoggingEventData
			{
				LoggerName = "Example",
				Level = Level.Info,
				Message = "hello from Calabash.Log",
				ThreadName = Thread.CurrentThread.ManagedThreadId.ToString(),
				TimeStamp = DateTime.Now
			};
			appender.DoAppend(new LoggingEvent(data));
			appender.Close();
		}
	}
}
