/*
 * Contract for a named logger that logs either a prebuilt LoggingEvent or its separate parts, and
 * returns an ILogger for a given appender and name.
 */
using System;
using Calabash.Log.Core;
using Calabash.Log.Other;

namespace Calabash.Log.Inerface
{
	public interface ILogger
	{
	    string Name { get; set; }

        void Log(Type callerStackBoundaryDeclaringType, Level level, object message, Exception exception);
        void Log(LoggingEvent logEvent);
        ILogger ExsitLogger(IAppender iAppender, string name);
	    ILogger GetLogger(IAppender iAppender, string name);
	}
}
