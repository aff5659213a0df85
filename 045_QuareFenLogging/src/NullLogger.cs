using System;
using QuareFen.Core.Contracts.Interfaces;

namespace QuareFen.Logging
{
    /// <summary>
    /// A logger that writes nothing; reports every level as disabled, so interpolated messages are
    /// never formatted.
    /// </summary>
    public class NullLogger : ILogger
    {
        public bool IsEnabled(QuareFen.Core.Contracts.Interfaces.LogLevel logLevel) => false;

        public void LogDebug(string message) { }
        public void LogDebug(Exception exception) { }
        public void LogDebug(string message, Exception exception) { }
        public void LogDebug(ref LogDebugInterpolatedStringHandler handler) { }
        public void LogDebug(ref LogDebugInterpolatedStringHandler handler, Exception exception) { }

        public void LogInfo(string message) { }
        public void LogInfo(Exception exception) { }
        public void LogInfo(string message, Exception exception) { }
        public void LogInfo(ref LogInfoInterpolatedStringHandler handler) { }
        public void LogInfo(ref LogInfoInterpolatedStringHandler handler, Exception exception) { }

        public void LogWarn(string message) { }
        public void LogWarn(Exception exception) { }
        public void LogWarn(string message, Exception exception) { }
        public void LogWarn(ref LogWarningInterpolatedStringHandler handler) { }
        public void LogWarn(ref LogWarningInterpolatedStringHandler handler, Exception exception) { }

        public void LogError(string message) { }
        public void LogError(Exception exception) { }
        public void LogError(string message, Exception exception) { }
        public void LogError(ref LogErrorInterpolatedStringHandler handler) { }
        public void LogError(ref LogErrorInterpolatedStringHandler handler, Exception exception) { }
    }
}
