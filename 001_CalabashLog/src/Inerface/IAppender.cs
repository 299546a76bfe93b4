using Calabash.Log.Core;

namespace Calabash.Log.Inerface
{
	/// <summary>
	/// Appenders can be added to a logger.
	/// </summary>
	public interface IAppender
	{
		/// <summary>
		/// Called when the appender is removed or shut down; DoAppend after Close is not covered
		/// here.
		/// </summary>
		void Close();
        string Name { get; set; }
		/// <summary>
		/// Log the logging event in Appender specific way.
		/// </summary>
		void DoAppend(LoggingEvent loggingEvent);
	}
}
