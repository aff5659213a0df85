/*
 * Builds the application logger from the global settings' main log path, and falls back to a
 * logger that does nothing when setup fails.
 */
using GalreRex.Framework;
using GalreRex.Organizer.Configuration;

namespace GalreRex.Mail.Wpf.Core
{
    public class LoggerFactory
    {
        private readonly IGlobalSettings settings;

        public LoggerFactory(IGlobalSettings settings)
        {
            this.settings = settings;
        }

        public ILogger Create()
        {
            ILogger logger = null;
            // Any exception from constructing or initializing the log4net logger is swallowed and
            // replaced by NullLogger, so Create never throws and never returns null.
            try
            {
                var log4NetLogger = new Log4NetLogger(new LoggerSettings()
                {
                    ShowLogTypes = (LogType.Overview | LogType.LongRunningCalls | LogType.Exceptions | LogType.Warning),
                    MaxLogFileSizeInMBytes = 5,
                    LogFileName = settings.MainLogFilePath,
                    LogDirectory = ""
                });
                log4NetLogger.Init();
                logger = log4NetLogger;
            }
            catch (System.Exception) 
            {
                logger = new NullLogger();
            }
            return logger;
        }
    }
}
