/*
 * Sends System.Diagnostics trace output to the app logger as debug entries prefixed with "TRACE:
 * ".
 */
using OfficeSuite.Framework;
using System.Diagnostics;

namespace OfficeSuite.Organizer.App.Diagnostics;

public class LogFileTraceListener : TraceListener
{
    #region Constructors

    public LogFileTraceListener(ILogger logger)
    {
        this.logger = logger;
    }

    #endregion

    #region Public methods

    /// <summary>
    /// Write and WriteLine behave the same. Each call becomes its own log entry, even a partial
    /// Write.
    /// </summary>
    public override void Write(string message)
    {
        WriteToLogFile(message);
    }

    public override void WriteLine(string message)
    {
        WriteToLogFile(message);
    }

    #endregion

    #region Private methods

    private void WriteToLogFile(string message)
    {
        // With a null logger, trace output is dropped without error.
        logger?.LogDebug($"TRACE: {message}");
    }

    #endregion

    #region Private fields

    private readonly ILogger logger;

    #endregion
}
