using System;
using System.Runtime.CompilerServices;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Logging;

namespace MiraLor.Logging
{
    /// <summary>
    /// The application's <see cref="ILogger"/>: writes each entry to the suite's tagged log
    /// (<see cref="Log"/>), debug entries as debug, info and warnings as release, errors as errors.
    /// </summary>
    public class Logger : ILogger
    {
        private const string Tag = "MiraLor";

        public bool IsEnabled(QuareFen.Core.Contracts.Interfaces.LogLevel logLevel) => true;

        public void LogDebug(string message) => Log.WriteDebug(Tag, message);
        public void LogDebug(Exception exception) => Log.WriteDebug(Tag, "{0}", exception);
        public void LogDebug(string message, Exception exception) => Log.WriteDebug(Tag, "{0} {1}", message, exception);
        public void LogDebug([InterpolatedStringHandlerArgument("")] ref LogDebugInterpolatedStringHandler handler) => LogDebug(handler.GetFormattedText());
        public void LogDebug([InterpolatedStringHandlerArgument("")] ref LogDebugInterpolatedStringHandler handler, Exception exception) => LogDebug(handler.GetFormattedText(), exception);

        public void LogInfo(string message) => Log.WriteRelease(Tag, message);
        public void LogInfo(Exception exception) => Log.WriteRelease(Tag, "{0}", exception);
        public void LogInfo(string message, Exception exception) => Log.WriteRelease(Tag, "{0} {1}", message, exception);
        public void LogInfo([InterpolatedStringHandlerArgument("")] ref LogInfoInterpolatedStringHandler handler) => LogInfo(handler.GetFormattedText());
        public void LogInfo([InterpolatedStringHandlerArgument("")] ref LogInfoInterpolatedStringHandler handler, Exception exception) => LogInfo(handler.GetFormattedText(), exception);

        public void LogWarn(string message) => Log.WriteRelease(Tag, "Warning: {0}", message);
        public void LogWarn(Exception exception) => Log.WriteRelease(Tag, "Warning: {0}", exception);
        public void LogWarn(string message, Exception exception) => Log.WriteRelease(Tag, "Warning: {0} {1}", message, exception);
        public void LogWarn([InterpolatedStringHandlerArgument("")] ref LogWarningInterpolatedStringHandler handler) => LogWarn(handler.GetFormattedText());
        public void LogWarn([InterpolatedStringHandlerArgument("")] ref LogWarningInterpolatedStringHandler handler, Exception exception) => LogWarn(handler.GetFormattedText(), exception);

        public void LogError(string message) => Log.WriteError(Tag, message);
        public void LogError(Exception exception) => Log.WriteError(Tag, "{0}", exception);
        public void LogError(string message, Exception exception) => Log.WriteError(Tag, "{0} {1}", message, exception);
        public void LogError([InterpolatedStringHandlerArgument("")] ref LogErrorInterpolatedStringHandler handler) => LogError(handler.GetFormattedText());
        public void LogError([InterpolatedStringHandlerArgument("")] ref LogErrorInterpolatedStringHandler handler, Exception exception) => LogError(handler.GetFormattedText(), exception);
    }
}
