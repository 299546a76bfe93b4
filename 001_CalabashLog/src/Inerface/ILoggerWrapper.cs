/*
 * Contract for any object that exposes the ILogger it wraps.
 */
namespace Calabash.Log.Inerface
{
	public interface ILoggerWrapper
	{
		ILogger Logger { get; }
	}
}
