// Stand-in for Sentry.Log4Net (no registry serves it here): a log4net appender that sends each event it is given to
// Sentry through the served Sentry package (SentrySdk), which is a no-op until the program initialises Sentry.
using log4net.Appender;
using log4net.Core;

namespace Sentry.Log4Net
{
    /// <summary>
    /// Sends the log events at or above its threshold to Sentry, with their message, logger and exception.
    /// </summary>
    public class SentryAppender : AppenderSkeleton
    {
        protected override void Append(LoggingEvent loggingEvent)
        {
            var sentryEvent = new SentryEvent(loggingEvent.ExceptionObject)
            {
                Message = loggingEvent.RenderedMessage,
                Logger = loggingEvent.LoggerName,
                Level = ToSentryLevel(loggingEvent.Level),
            };
            SentrySdk.CaptureEvent(sentryEvent);
        }

        private static SentryLevel ToSentryLevel(Level level)
        {
            if (level >= Level.Fatal)
                return SentryLevel.Fatal;
            if (level >= Level.Error)
                return SentryLevel.Error;
            if (level >= Level.Warn)
                return SentryLevel.Warning;
            return level >= Level.Info ? SentryLevel.Info : SentryLevel.Debug;
        }
    }
}
