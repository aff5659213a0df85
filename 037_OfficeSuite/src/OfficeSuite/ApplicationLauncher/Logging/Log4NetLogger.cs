/*
 * Wraps log4net behind the launcher's ILogger. The constructor configures a size-based rolling
 * file appender and filters by log type. Log formats the message, drops types not enabled in the
 * mask, and writes at the matching log4net level. The single-argument Log skips the filter.
 * LogException writes the exception and every inner exception.
 */
using System;
using System.Text;
using log4net;
using log4net.Appender;
using log4net.Config;
using log4net.Layout;

namespace OfficeSuite.ApplicationLauncher.Logging
{
    /// <summary>
    /// This class performs the logging.
    /// </summary>
    public class Log4NetLogger : ILogger
    {
        /// <summary>
        /// Each line has a date, the thread, and the level left-aligned in five characters,
        /// followed by the message and a newline.
        /// </summary>
        private const string LogFormat = "%d{dd MMM yyyy  HH:mm:ss} %t %-5p %u - %m%n";

        private const int LogBackupCount = 5;

        private readonly string maxFileSize;

        private readonly bool allowMultiProcessWrite;

        private readonly LogType showTypes;

        private readonly ILog logger = LogManager.GetLogger(typeof(Log4NetLogger));

        public Log4NetLogger(LoggerSettings settings)
        {
            showTypes = settings.ShowLogTypes;
            // log4net reads the size as text, so a setting of 1 becomes "1MB".
            maxFileSize = $"{settings.MaxLogFileSizeInMBytes}MB";

            allowMultiProcessWrite = settings.AllowMultiProcessWrite;

            RollingFileAppender roller = new RollingFileAppender();

            roller.Name = "RollingFileAppender";
            roller.RollingStyle = RollingFileAppender.RollingMode.Size;

            roller.File = settings.LogFileName;
            roller.AppendToFile = true;

            if (allowMultiProcessWrite)
            {
                // With MinimalLock the file is opened only for each write, so several launcher
                // processes can append to the same log.
                roller.LockingModel = new FileAppender.MinimalLock();
            }

            roller.MaximumFileSize = maxFileSize;
            // Five backups plus the current file are kept, so at most six files exist on disk.
            roller.MaxSizeRollBackups = LogBackupCount;


            roller.Layout = new PatternLayout(LogFormat);

            // Attaches the appender to the root logger, so every log4net logger in the process
            // writes to this file.
            BasicConfigurator.Configure(roller);

            roller.ActivateOptions();

            // A zero mask would hide every type, so it is replaced with All.
            if (showTypes == 0)
                showTypes = LogType.All;
        }

        #region Implementation of ILogger

        /// <summary>
        /// Writes the details on the log file.
        /// </summary>
        /// <param name="message">The format of the message to log in the format.</param>
        /// <param name="details">The array of the stuff which has to merged in 'message'.</param>
        public void Log(LogType logtype, string message, params object[] details)
        {
            string outstr = string.Empty;

            // When details is null, the message is used as is, so braces stay literal. On a
            // FormatException, the message is written unformatted.
            if (details != null)
            {
                try
                {
                    // try to format the message string; if any exception occurs we try to ignore it...
                    outstr = string.Format(message, details);
                }
                catch (FormatException fexp)
                {
                    fexp.ToString();//ignore this exception; do NOT log it...
                    outstr = message;
                }
            }
            else
                outstr = message;

            // Each type is written only if its flag is set in showTypes.
            switch (logtype)
            {
                case LogType.Debug:
                    if ((showTypes & LogType.Debug) == LogType.Debug)
                        logger.Debug(outstr);
                    break;
                case LogType.Warning:
                    if ((showTypes & LogType.Warning) == LogType.Warning)
                        logger.Warn(outstr);
                    break;
                case LogType.Info:
                    if ((showTypes & LogType.Info) == LogType.Info)
                        logger.Info(outstr);
                    break;
                case LogType.Exception:
                    if ((showTypes & LogType.Exception) == LogType.Exception)
                    {
                        outstr = "Exception: " + outstr;
                        logger.Error(outstr);
                    }
                    break;
                case LogType.Error:
                    if ((showTypes & LogType.Error) == LogType.Error)
                        logger.Error(outstr);
                    break;
                // An unrecognised type is still written as an error and ignores the filter.
                default:
                    outstr = "Unknown Message Type: " + outstr;
                    logger.Error(outstr);
                    break;
            }

        }

        public void Log(LogType logtype, string message)
        {
            // The null is passed as the details array itself, so the message goes through
            // unformatted and its braces are kept.
            Log(logtype, message, null);
        }

        public void Log(string message)
        {
            // Skips the type filter and formatting: the text is always written at Info level.
            logger.Info(message);
        }

        public void LogException(Exception ex)
        {
            Log(LogType.Exception, RecursiveMessageDump(ex));
        }

        #endregion

        /// <summary>
        /// Exception.ToString already includes the inner exceptions, so each inner exception
        /// appears again in its own section. A null exception throws at the first ToString.
        /// </summary>
        private static string RecursiveMessageDump(Exception ex)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("---------- EXCEPTION -----------");
            sb.AppendLine(ex.ToString());

            for (Exception inner = ex.InnerException; inner != null; inner = inner.InnerException)
            {
                sb.AppendLine("----------------- InnerException -------------------");
                sb.AppendLine(inner.ToString());
            }

            return sb.ToString();
        }
    }
}
