namespace APIUpdater.Framework.Log
{
	/// <summary>
	/// From the least verbose to the most.
	/// </summary>
	public enum LogLevel
	{
		Error,
		Warning,
		Info,
		Debug
	}

	/// <summary>
	/// Receives the updater's messages.
	/// </summary>
	public interface IAPIUpdaterListener
	{
		void Log(LogLevel level, string message, params object[] args);
	}
}
