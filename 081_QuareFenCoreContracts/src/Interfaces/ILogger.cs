using System;
using System.Runtime.CompilerServices;

namespace QuareFen.Core.Contracts.Interfaces
{
    /// <summary>
    /// IsEnabled drives the interpolated-string handlers, so it should be cheap and must not have
    /// side effects.
    /// </summary>
    public interface ILogger
    {
        bool IsEnabled(LogLevel logLevel);

        #region Debug
        void LogDebug(string message);

        void LogDebug(Exception exception);

        void LogDebug(string message, Exception exception);

        // Interpolated string
        void LogDebug([InterpolatedStringHandlerArgument("")] ref LogDebugInterpolatedStringHandler handler);

        /// <summary>
        /// With a handler first, the exception is logged even though message formatting may have
        /// been skipped.
        /// </summary>
        void LogDebug([InterpolatedStringHandlerArgument("")] ref LogDebugInterpolatedStringHandler handler,
            Exception exception);
        #endregion

        #region Info
        void LogInfo(string message);

        void LogInfo(Exception exception);

        void LogInfo(string message, Exception exception);

        //Interploated string
        void LogInfo([InterpolatedStringHandlerArgument("")] ref LogInfoInterpolatedStringHandler handler);

        void LogInfo([InterpolatedStringHandlerArgument("")] ref LogInfoInterpolatedStringHandler handler, Exception exception);
        #endregion

        #region Warning
        void LogWarn(string message);

        /// <summary>
        /// Use this logging level only when you want to log an exception with messageless content.
        /// </summary>
        void LogWarn(Exception exception);

        void LogWarn(string message, Exception exception);

        // Interporalted message
        void LogWarn([InterpolatedStringHandlerArgument("")] ref LogWarningInterpolatedStringHandler handler);

        void LogWarn([InterpolatedStringHandlerArgument("")] ref LogWarningInterpolatedStringHandler handler, Exception exception);
        #endregion

        #region Error
        void LogError(string message);

        /// <summary>
        /// Use this logging level only when you want to log an exception with messageless content.
        /// </summary>
        void LogError(Exception exception);

        void LogError(string message, Exception exception);

        // Interpolated mesasge
        void LogError([InterpolatedStringHandlerArgument("")] ref LogErrorInterpolatedStringHandler handler);

        void LogError([InterpolatedStringHandlerArgument("")] ref LogErrorInterpolatedStringHandler handler, Exception exception);
        #endregion
    }
}
