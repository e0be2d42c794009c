namespace APIUpdater.Framework.Log
{
	/// <summary>
	/// Listener that discards all messages.
	/// </summary>
	public class NullUpdaterListener : IAPIUpdaterListener
	{
		/// <summary>
		/// This is used where output must be silenced; arguments are never formatted, so bad format
		/// strings go unnoticed.
		/// </summary>
		public void Log(LogLevel level, string message, params object[] args)
		{
		}
	}
}
