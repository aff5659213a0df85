using System.Collections.Generic;

namespace QuareFen.Logging
{
    /// <summary>
    /// The outputs that <see cref="Log"/> writes to besides the trace listeners (a program's log
    /// file): each gets the entries at its level and above.
    /// </summary>
    public static class LoggersRegistry
    {
        private static readonly List<KeyValuePair<LogLevel, Logger>> loggers = new List<KeyValuePair<LogLevel, Logger>>();

        public static void RegisterLogger(LogLevel lowestLevel, Logger logger)
        {
            lock (loggers)
                loggers.Add(new KeyValuePair<LogLevel, Logger>(lowestLevel, logger));
        }

        internal static void Write(LogLevel level, string line)
        {
            lock (loggers)
            {
                foreach (var logger in loggers)
                {
                    if (level >= logger.Key)
                        logger.Value(line);
                }
            }
        }
    }
}
