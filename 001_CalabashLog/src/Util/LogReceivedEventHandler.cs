/*
 * Delegate signature for handlers that take a source object and LogReceivedEventArgs.
 */
namespace Calabash.Log.Util
{
	public delegate void LogReceivedEventHandler(object source, LogReceivedEventArgs e);
}
