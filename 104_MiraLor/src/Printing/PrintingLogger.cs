/*
 * Adapts the application logger to the logger interface that the native print component expects.
 * Each message is checked against the LogTypes flags before it is forwarded.
 */
using QuareFen.Core.Contracts.Interfaces;
using EvviTo;

namespace MiraLor.Printing;

public class PrintingLogger : EvviTo.ILogger
{
    private readonly QuareFen.Core.Contracts.Interfaces.ILogger logger;

    /// <summary>
    /// Defaults to All, so every level passes until flags are cleared.
    /// </summary>
    public LogType LogTypes { get; set; } = LogType.All;

    public PrintingLogger(QuareFen.Core.Contracts.Interfaces.ILogger logger)
    {
        this.logger = logger;
    }

    public void LogDebug(string message)
    {
        if (IsEnabled(LogType.Debug))
            this.logger.LogDebug(message);
    }

    public void LogError(string message)
    {
        if (IsEnabled(LogType.Error))
            this.logger.LogError(message);
    }

    public void LogInfo(string message)
    {
        if (IsEnabled(LogType.Info))
            this.logger.LogInfo(message);
    }

    /// <summary>
    /// Trace messages are forwarded as debug messages.
    /// </summary>
    public void LogTrace(string message)
    {
        if (IsEnabled(LogType.Trace))
            this.logger.LogDebug(message);
    }

    public void LogWarning(string message)
    {
        if (IsEnabled(LogType.Warning))
            this.logger.LogWarn(message);
    }

    private bool IsEnabled(LogType logType)
    {
        // A level is enabled only when all of its bits are set. For example, with LogTypes set to
        // Error|Warning, a Debug check fails.
        return (this.LogTypes & logType) == logType;
    }
}
