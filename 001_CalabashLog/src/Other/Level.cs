namespace Calabash.Log.Other
{
	/// <summary>
	/// Severity of a logging event, from the least to the most severe.
	/// </summary>
	public enum Level
	{
		Debug,
		Info,
		Warn,
		Error,
		Fatal
	}
}
