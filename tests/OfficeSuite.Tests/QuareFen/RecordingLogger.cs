using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using QuareFen.Core.Contracts.Interfaces;

namespace OfficeSuite.Tests.QuareFen
{
    /// <summary>
    /// Keeps what the code under test logs, by level.
    /// </summary>
    internal sealed class RecordingLogger : ILogger
    {
        // Code under test may log from background tasks, so entries are kept thread-safe and read as a snapshot.
        private readonly ConcurrentQueue<(LogLevel Level, string Message)> entries = new ConcurrentQueue<(LogLevel, string)>();

        public List<(LogLevel Level, string Message)> Entries => entries.ToList();

        public bool IsEnabled(LogLevel logLevel) => true;

        private void Add(LogLevel level, string message, Exception exception = null) =>
            entries.Enqueue((level, exception == null ? message : message + " " + exception.Message));

        public void LogDebug(string message) => Add(LogLevel.Debug, message);
        public void LogDebug(Exception exception) => Add(LogLevel.Debug, string.Empty, exception);
        public void LogDebug(string message, Exception exception) => Add(LogLevel.Debug, message, exception);
        public void LogDebug(ref LogDebugInterpolatedStringHandler handler) => Add(LogLevel.Debug, handler.GetFormattedText());
        public void LogDebug(ref LogDebugInterpolatedStringHandler handler, Exception exception) => Add(LogLevel.Debug, handler.GetFormattedText(), exception);
        public void LogInfo(string message) => Add(LogLevel.Info, message);
        public void LogInfo(Exception exception) => Add(LogLevel.Info, string.Empty, exception);
        public void LogInfo(string message, Exception exception) => Add(LogLevel.Info, message, exception);
        public void LogInfo(ref LogInfoInterpolatedStringHandler handler) => Add(LogLevel.Info, handler.GetFormattedText());
        public void LogInfo(ref LogInfoInterpolatedStringHandler handler, Exception exception) => Add(LogLevel.Info, handler.GetFormattedText(), exception);
        public void LogWarn(string message) => Add(LogLevel.Warning, message);
        public void LogWarn(Exception exception) => Add(LogLevel.Warning, string.Empty, exception);
        public void LogWarn(string message, Exception exception) => Add(LogLevel.Warning, message, exception);
        public void LogWarn(ref LogWarningInterpolatedStringHandler handler) => Add(LogLevel.Warning, handler.GetFormattedText());
        public void LogWarn(ref LogWarningInterpolatedStringHandler handler, Exception exception) => Add(LogLevel.Warning, handler.GetFormattedText(), exception);
        public void LogError(string message) => Add(LogLevel.Error, message);
        public void LogError(Exception exception) => Add(LogLevel.Error, string.Empty, exception);
        public void LogError(string message, Exception exception) => Add(LogLevel.Error, message, exception);
        public void LogError(ref LogErrorInterpolatedStringHandler handler) => Add(LogLevel.Error, handler.GetFormattedText());
        public void LogError(ref LogErrorInterpolatedStringHandler handler, Exception exception) => Add(LogLevel.Error, handler.GetFormattedText(), exception);
    }
}
