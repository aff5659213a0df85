/*
 * Writes each log call to the console as the level, a dash and the message, followed by the
 * exception's recursive message dump when one is given. It implements two logger interfaces at
 * once, and every public method funnels into one of three private Log overloads that differ only
 * in printing a message, an exception, or both. IsEnabled reports every level as on, so the only
 * calls that print nothing are the interpolated-string overloads whose handler reports itself
 * disabled.
 */
using System;
using System.Runtime.CompilerServices;
using QuareFen.Core.Contracts.Interfaces;

using OfficeSuite.Framework;

// ReSharper disable MustUseReturnValue

namespace OfficeSuite.Organizer.Core
{
    public class DebugConsoleLogger : QuareFen.Core.Contracts.Interfaces.ILogger, OfficeSuite.Framework.ILogger
    {
        /// <summary>
        /// Output has the form "&lt;level&gt; - &lt;message&gt;", with the level printed through
        /// its string form.
        /// </summary>
        private void Log(LogLevel logLevel, string message)
        {
            Console.WriteLine($"{logLevel} - {message}");
        }

        private void Log(LogLevel logLevel, string message, Exception ex)
        {
            // The message and the exception dump are separated by a single space on the same line.
            Console.WriteLine($"{logLevel} - {message} {ex.RecursiveMessageDump()}");
        }

        /// <summary>
        /// Used by the exception-only overloads, which print the level and the dump with no message
        /// text.
        /// </summary>
        private void Log(LogLevel logLevel, Exception ex)
        {
            Console.WriteLine($"{logLevel} - {ex.RecursiveMessageDump()}");
        }

        public void LogDebug(string message)
        {
            Log(LogLevel.LOG_DEBUG, message);
        }

        public void LogDebug(string message, Exception exception)
        {
            Log(LogLevel.LOG_DEBUG, message, exception);
        }

        /// <summary>
        /// InterpolatedStringHandlerArgument("") passes this logger to the handler's constructor.
        /// When the handler comes out disabled, the text is never formatted and nothing is written.
        /// </summary>
        public void LogDebug([InterpolatedStringHandlerArgument("")] ref LogDebugInterpolatedStringHandler handler)
        {
            if (!handler.IsEnabled) return;
            // The level is taken from the handler rather than fixed here, so the printed level is
            // whatever the handler carries.
            Log(handler.Level, handler.GetFormattedText());
        }

        public void LogDebug([InterpolatedStringHandlerArgument("")] ref LogDebugInterpolatedStringHandler handler, Exception exception)
        {
            if (!handler.IsEnabled) return;
            Log(handler.Level, handler.GetFormattedText(), exception);
        }

        public void LogError(Exception ex)
        {
            Log(LogLevel.LOG_ERROR, ex);
        }

        public void LogError(string message)
        {
            Log(LogLevel.LOG_ERROR, message);
        }

        public void LogError(string message, Exception exception)
        {
            Log(LogLevel.LOG_ERROR, message, exception);
        }

        public void LogError([InterpolatedStringHandlerArgument("")] ref LogErrorInterpolatedStringHandler handler)
        {
            if (!handler.IsEnabled) return;
            Log(handler.Level, handler.GetFormattedText());
        }

        public void LogError([InterpolatedStringHandlerArgument("")] ref LogErrorInterpolatedStringHandler handler, Exception exception)
        {
            if (!handler.IsEnabled) return;
            Log(handler.Level, handler.GetFormattedText(), exception);
        }

        public void LogInfo(string message)
        {
            Log(LogLevel.LOG_INFO, message);
        }

        public void LogInfo(string message, Exception exception)
        {
            Log(LogLevel.LOG_INFO, message, exception);
        }

        public void LogInfo([InterpolatedStringHandlerArgument("")] ref LogInfoInterpolatedStringHandler handler)
        {
            if (!handler.IsEnabled) return;
            Log(handler.Level, handler.GetFormattedText());
        }

        public void LogInfo([InterpolatedStringHandlerArgument("")] ref LogInfoInterpolatedStringHandler handler, Exception exception)
        {
            if (!handler.IsEnabled) return;
            Log(handler.Level, handler.GetFormattedText(), exception);
        }

        public void LogWarn(string message)
        {
            Log(LogLevel.LOG_WARNING, message);
        }

        public void LogWarn(string message, Exception exception)
        {
            Log(LogLevel.LOG_WARNING, message, exception);
        }

        public void LogDebug(Exception exception)
        {
            Log(LogLevel.LOG_DEBUG, exception);
        }

        public void LogInfo(Exception exception)
        {
            Log(LogLevel.LOG_INFO, exception);
        }

        public void LogWarn(Exception exception)
        {
            Log(LogLevel.LOG_WARNING, exception);
        }

        public void LogWarn([InterpolatedStringHandlerArgument("")] ref LogWarningInterpolatedStringHandler handler)
        {
            if (!handler.IsEnabled) return;
            Log(handler.Level, handler.GetFormattedText());
        }

        public void LogWarn([InterpolatedStringHandlerArgument("")] ref LogWarningInterpolatedStringHandler handler, Exception exception)
        {
            if (!handler.IsEnabled) return;
            Log(handler.Level, handler.GetFormattedText(), exception);
        }

        /// <summary>
        /// Returns true for every level, so this logger filters nothing by level.
        /// </summary>
        public bool IsEnabled(LogLevel logLevel)
        {
            return true;
        }
    }
}
