using System;

using OfficeSuite.Framework;

namespace GalreRex.Mail.Mapi
{
    /// <summary>
    /// Builds the logger used by the entry points; creating one never throws, so logging cannot
    /// stop a send.
    /// </summary>
    public class LoggerFactory
    {
        // PROPERTIES ---------------------------------------------------------
        
        private readonly string logFilePath;

        
        // FUNCTIONS ----------------------------------------------------------

    
        /// <summary>
        /// Constructor
        /// </summary>
        public LoggerFactory(string logFilePath)
        {
            this.logFilePath = logFilePath;
        }

        /// <summary>
        /// factory function to create a logger
        /// </summary>
        /// <remarks>
        /// In case creating a default logger fails, it returns a null logger
        /// </remarks>
        public ILogger Create()
        {
            // Stays null only until one of the branches below assigns it; the method always
            // returns a non-null logger.
            ILogger logger = null;

            try
            {
                var defaultLogger = new Log4NetLogger(
                    new LoggerSettings()
                    {
                        MaxLogFileSizeInMBytes = 5,
                        LogFileName = logFilePath,
                        LogDirectory = "",
                    }
                );
                // Init runs inside the try, so a failure opening the log file also yields the null
                // logger instead of an exception.
                defaultLogger.Init();

                logger = defaultLogger;
            }
            catch (Exception)
            {
                // Any failure while building or initialising the file logger ends here; callers
                // log unconditionally and rely on getting an object back.
                logger = new NullLogger();
            }

            return logger;
        }
    }
}
