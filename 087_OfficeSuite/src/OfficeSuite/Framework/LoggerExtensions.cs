namespace OfficeSuite.Framework
{
    /// <summary>
    /// The short forms that callers use for one kind of entry: each writes through
    /// <see cref="ILogger.Log(LogType, string)"/>.
    /// </summary>
    public static class LoggerExtensions
    {
        public static void LogDebug(this ILogger logger, string message) => logger.Log(LogType.Debug, message);

        public static void LogError(this ILogger logger, string message) => logger.Log(LogType.Error, message);

        public static void LogError(this ILogger logger, System.Exception exception) => logger.LogException(exception);

        public static void LogError(this ILogger logger, string message, System.Exception exception)
        {
            logger.Log(LogType.Error, message);
            logger.LogException(exception);
        }

        public static void LogInfo(this ILogger logger, string message) => logger.Log(LogType.Info, message);

        public static void LogInfo(this ILogger logger, string message, System.Exception exception)
        {
            logger.Log(LogType.Info, message);
            logger.LogException(exception);
        }

        public static void LogWarn(this ILogger logger, string message) => logger.Log(LogType.Warning, message);
    }
}
