/*
 * Routes remote configs logging to one static logger. Each call reads the field at call time, so
 * setting it to null silences both debug and error messages and makes IsEnabled false.
 */
namespace BackOfficeSDK
{
    static class RemoteConfigsDebug
    {
        internal static ILogger currentLogger;

        internal static bool IsEnabled()
        {
            return (currentLogger != null);
        }

        internal static void LogDebug(string message)
        {
            if (currentLogger != null)
            {
                currentLogger.LogDebug(message);
            }
        }

        internal static void LogError(string message)
        {
            if (currentLogger != null)
            {
                currentLogger.LogError(message);
            }
        }
    }
}
