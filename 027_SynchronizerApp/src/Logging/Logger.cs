using SynchronizerApp.Log;

using log4net;

using QuareFen.Core.Contracts.Interfaces;

using System;

namespace SynchronizerApp.Logging
{
    /// <summary>
    /// Adapter from the core ILogger contract to the log4net logger for LoggerType.Synchronizer.
    /// Each method maps onto the same log4net level and passes exceptions through.
    /// </summary>
    public class Logger : ILogger
    {
        private readonly ILog logger;

        public Logger(ILogFactory factory)
        {
            logger = factory.GetLogger(LoggerType.Synchronizer);
        }

        public void LogDebug(object message)
        {
            logger.Debug(message);
        }

        public void LogDebug(object message, Exception exception)
        {
            logger.Debug(message, exception);
        }

        public void LogError(object message)
        {
            logger.Error(message);
        }

        public void LogError(object message, Exception exception)
        {
            logger.Error(message, exception);
        }

        public void LogInfo(object message, Exception exception)
        {
            logger.Info(message, exception);
        }

        public void LogInfo(object message)
        {
            logger.Info(message);
        }

        public void LogWarn(object message)
        {
            logger.Warn(message);
        }

        public void LogWarn(object message, Exception exception)
        {
            logger.Warn(message, exception);
        }
    }
}
