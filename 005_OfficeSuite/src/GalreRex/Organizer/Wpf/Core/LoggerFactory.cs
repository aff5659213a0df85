namespace GalreRex.Organizer.Wpf.Core
{
    using System;

    using GalreRex.Framework;
    using GalreRex.Organizer.Configuration;
    using GalreRex.Organizer.Wpf.Extensions;

    /// <summary>
    /// Creates standard logger for WPF applications.
    /// </summary>
    public class LoggerFactory
    {
        /// <summary>
        /// The settings
        /// </summary>
        private readonly IGlobalSettings settings;

        /// <summary>
        /// Initializes a new instance of the <see cref="LoggerFactory"/> class.
        /// </summary>
        /// <param name="settings">The settings.</param>
        public LoggerFactory(IGlobalSettings settings)
        {
            this.settings = settings;
        }

        /// <summary>
        /// Creates this instance.
        /// </summary>
        /// <returns>
        ///     <see cref="ILogger" /> for mail.
        /// </returns>
        public ILogger Create()
        {
            ILogger logger = null;

            try
            {
                // Enables every database log level, and limits each log file to 5 MB; the file
                // path comes from global settings, with no separate directory.
                var loggerSettings = new LoggerSettings
                {
                    ShowLogTypes = LogType.LogDatabaseInfo | LogType.LogDatabaseWarnings | LogType.LogDatabaseErrors | LogType.LogDatabaseDebug | LogType.LogDatabaseTraces,
                    MaxLogFileSizeInMBytes = 5,
                    LogFileName = this.settings.MainLogFilePath,
                    LogDirectory = string.Empty
                };

                var log4NetLogger = new Log4NetLogger(loggerSettings);
                // Init can throw, for example on a bad path, so it stays inside the try.
                log4NetLogger.Init();
                logger = log4NetLogger;
            }
            catch (Exception)
            {
                // Any failure yields a logger that discards output, so startup never fails for
                // lack of logging.
                logger = new NullLogger();
            }

            return logger;
        }
    }
}
