/*
 * Lets tag manager code log through the application's ILogger. Each method passes its arguments
 * unchanged to the ILogger method of the same name and level.
 */
using QuareFen.Core.Contracts.Interfaces;
using OfficeSuite.TagManager.GarnoVia;
using System;

namespace QuareFen.Windows.TagManager;

public sealed class TagManagerLoggerAdapter : ITagManagerLogger
{
    private readonly ILogger logger;

    public TagManagerLoggerAdapter(ILogger logger)
    {
        // A null logger is rejected here, so the forwarding methods never need to check for it.
        this.logger = logger ?? throw new ArgumentNullException(nameof(logger));
    }

    public void LogDebug(string message)
    {
        logger.LogDebug(message);
    }

    public void LogInfo(string message)
    {
        logger.LogInfo(message);
    }

    /// <summary>
    /// An exception passed here is still logged at info level, not error.
    /// </summary>
    public void LogInfo(string message, Exception exception)
    {
        logger.LogInfo(message, exception);
    }

    public void LogError(string message, Exception exception)
    {
        logger.LogError(message, exception);
    }
}
