/*
 * Builds the application logger: it configures a file logger on the main log path with a 5 MB size
 * cap and asynchronous writes, and returns a logger that discards output if construction or Init
 * throws, so a failure in logger setup does not propagate to the caller.
 */
using System;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Configuration;

namespace OfficeSuite.Organizer.Shell.Core;

internal class LoggerFactory
{
    private readonly IGlobalSettings settings;

    public LoggerFactory(IGlobalSettings settings)
    {
        this.settings = settings;
    }

    public ILogger Create()
    {
        ILogger logger = null;

        try
        {
            var loggerSettings = new LoggerSettings
            {
                MaxLogFileSizeInMBytes = 5,
                LogFileName = settings.MainLogFilePath,
                LogDirectory = string.Empty,
                AsyncWrites = true
            };

            var fileLogger = new Log4NetLogger(loggerSettings);
            fileLogger.Init();

            logger = fileLogger;
        }
        catch (Exception)
        {
            logger = new NullLogger();
        }

        return logger;
    }
}
