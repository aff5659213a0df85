using System;
using System.IO;
using System.Threading.Tasks;
using log4net;
using log4net.Appender;
using log4net.Config;
using log4net.Layout;

namespace OfficeSuite.Framework
{
    /// <summary>
    /// Writes the log to a rolling file through log4net; nothing is written before <see cref="Init"/>.
    /// </summary>
    public class Log4NetLogger : ILogger
    {
        private const string LogFormat = "%d{dd MMM yyyy  HH:mm:ss} %t %-5p - %m%n";
        private const int LogBackupCount = 5;

        private readonly LoggerSettings settings;
        private readonly object writesLock = new object();
        private Task lastWrite = Task.CompletedTask;
        private ILog log;

        public Log4NetLogger(LoggerSettings settings)
        {
            this.settings = settings;
        }

        /// <summary>
        /// Opens the file (its folder is made when missing); throws when the file cannot be opened.
        /// </summary>
        public void Init()
        {
            string fileName = Path.Combine(settings.LogDirectory ?? string.Empty, settings.LogFileName);
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(fileName)));

            var roller = new RollingFileAppender
            {
                Name = "RollingFileAppender",
                RollingStyle = RollingFileAppender.RollingMode.Size,
                File = fileName,
                AppendToFile = true,
                MaximumFileSize = $"{settings.MaxLogFileSizeInMBytes}MB",
                MaxSizeRollBackups = LogBackupCount,
                Layout = new PatternLayout(LogFormat)
            };
            roller.ActivateOptions();
            BasicConfigurator.Configure(roller);

            log = LogManager.GetLogger(typeof(Log4NetLogger));
        }

        public void Log(LogType logtype, string message, params object[] details)
        {
            string text = message;
            if (details != null && details.Length > 0)
            {
                try
                {
                    text = string.Format(message, details);
                }
                catch (FormatException)
                {
                }
            }

            Write(logtype, text);
        }

        public void Log(LogType logtype, string message) => Write(logtype, message);

        public void Log(string message) => Write(LogType.Info, message);

        public void LogException(Exception ex) => Write(LogType.Error, "Exception: " + ex);

        private void Write(LogType logtype, string text)
        {
            ILog target = log;
            if (target == null)
                return;

            if (!settings.AsyncWrites)
            {
                WriteEntry(target, logtype, text);
                return;
            }

            lock (writesLock)
            {
                lastWrite = lastWrite.ContinueWith(_ => WriteEntry(target, logtype, text), TaskScheduler.Default);
            }
        }

        private static void WriteEntry(ILog target, LogType logtype, string text)
        {
            switch (logtype)
            {
                case LogType.Debug:
                case LogType.Development:
                    target.Debug(text);
                    break;
                case LogType.Warning:
                    target.Warn(text);
                    break;
                case LogType.Error:
                    target.Error(text);
                    break;
                default:
                    target.Info(text);
                    break;
            }
        }
    }
}
