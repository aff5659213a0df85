/*
 * Implements the application's logging interface on top of the log4net logger for the synchronizer
 * category. Level checks map onto log4net's enabled flags. Overloads that take only an exception
 * pass it as the message object. Interpolated-string overloads get the formatted text from their
 * handler and then call the plain string overloads further down.
 */
using SynchronizerApp.Log;

using log4net;

using QuareFen.Core.Contracts.Interfaces;

using System;
using System.Runtime.CompilerServices;

namespace SynchronizerApp.Logging
{
    public class Logger : ILogger
    {
        private readonly ILog logger;

        public Logger(ILogFactory factory)
        {
            logger = factory.GetLogger(LoggerType.Synchronizer);
        }

        /// <summary>
        /// Debug, Info and Warning map to their own log4net flags; Error and any other level fall
        /// to IsErrorEnabled, so an unlisted level reports enabled whenever error logging is on.
        /// </summary>
        public bool IsEnabled(LogLevel logLevel)
        {
            switch (logLevel)
            {
                case LogLevel.Debug:
                    return logger.IsDebugEnabled;
                case LogLevel.Info:
                    return logger.IsInfoEnabled;
                case LogLevel.Warning:
                    return logger.IsWarnEnabled;
                default:
                    return logger.IsErrorEnabled;
            }
        }

        /// <summary>
        /// The exception is passed as log4net's message object, not as its separate exception
        /// argument, so the output is whatever the layout renders for that object.
        /// </summary>
        public void LogDebug(Exception exception) => logger.Debug(exception);
        /// <summary>
        /// The empty-string attribute argument makes the compiler pass this Logger to the handler's
        /// constructor; the handler then produces the formatted text, which goes to the string
        /// overload of the same level.
        /// </summary>
        public void LogDebug([InterpolatedStringHandlerArgument("")] ref LogDebugInterpolatedStringHandler handler) => LogDebug(handler.GetFormattedText());
        public void LogDebug([InterpolatedStringHandlerArgument("")] ref LogDebugInterpolatedStringHandler handler, Exception exception) => LogDebug(handler.GetFormattedText(), exception);
        public void LogInfo(Exception exception) => logger.Info(exception);
        public void LogInfo([InterpolatedStringHandlerArgument("")] ref LogInfoInterpolatedStringHandler handler) => LogInfo(handler.GetFormattedText());
        public void LogInfo([InterpolatedStringHandlerArgument("")] ref LogInfoInterpolatedStringHandler handler, Exception exception) => LogInfo(handler.GetFormattedText(), exception);
        public void LogWarn(Exception exception) => logger.Warn(exception);
        public void LogWarn([InterpolatedStringHandlerArgument("")] ref LogWarningInterpolatedStringHandler handler) => LogWarn(handler.GetFormattedText());
        public void LogWarn([InterpolatedStringHandlerArgument("")] ref LogWarningInterpolatedStringHandler handler, Exception exception) => LogWarn(handler.GetFormattedText(), exception);
        public void LogError(Exception exception) => logger.Error(exception);
        public void LogError([InterpolatedStringHandlerArgument("")] ref LogErrorInterpolatedStringHandler handler) => LogError(handler.GetFormattedText());
        public void LogError([InterpolatedStringHandlerArgument("")] ref LogErrorInterpolatedStringHandler handler, Exception exception) => LogError(handler.GetFormattedText(), exception);

        /// <summary>
        /// Each string overload forwards unchanged to the log4net method of the same level; the
        /// variants that take an exception pass it as log4net's exception parameter.
        /// </summary>
        public void LogDebug(string message)
        {
            logger.Debug(message);
        }

        public void LogDebug(string message, Exception exception)
        {
            logger.Debug(message, exception);
        }

        public void LogError(string message)
        {
            logger.Error(message);
        }

        public void LogError(string message, Exception exception)
        {
            logger.Error(message, exception);
        }

        public void LogInfo(string message, Exception exception)
        {
            logger.Info(message, exception);
        }

        public void LogInfo(string message)
        {
            logger.Info(message);
        }

        public void LogWarn(string message)
        {
            logger.Warn(message);
        }

        public void LogWarn(string message, Exception exception)
        {
            logger.Warn(message, exception);
        }
    }
}
