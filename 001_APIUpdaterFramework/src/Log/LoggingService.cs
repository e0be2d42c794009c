/*
 * Reports, as an error, a method-retargeting expression that cannot be replaced.
 */
namespace APIUpdater.Framework.Log
{
    public class LoggingService
    {
        public LoggingService()
        {
        }

        public static void LogInvalidExpressionInMethodRetargeting(IAPIUpdaterListener listener, string expression, string location, string configuration)
        {
            // Doubled braces are literal in string.Format, so the location appears wrapped in {}.
            listener.Log(LogLevel.Error, "Expression '{0}' {{in {1}}} cannot be replaced [configured as: {2}]", expression, location, configuration);
        }
    }
}
