/*
 * Builds three log4net loggers at construction: synchronizer, Firebase and PubNub. Each writes to
 * its own size-rolled file, with paths taken from IAppConfig, and GetLogger hands them out by
 * LoggerType. In non-production builds the synchronizer and Firebase loggers also get a Sentry
 * appender that sends only Error and above. The PubNub logger never gets one. Loggers are created
 * through the default repository's logger factory at level All, so filtering is left to appender
 * thresholds.
 */
using System;
using log4net;
using log4net.Appender;
using log4net.Core;
using log4net.Repository.Hierarchy;
using Level = log4net.Core.Level;
using Sentry.Log4Net;

namespace SynchronizerApp.Configurations
{
    public class LogFactory : Log.ILogFactory
    {
        /// <summary>
        /// %d is the date, %t the thread, %-5p the level padded to five characters, %u the
        /// identity, %m the message and %n a newline.
        /// </summary>
        private const string LogFormat = "%d{dd MMM yyyy  HH:mm:ss} %t %-5p %u - %m%n";
        /// <summary>
        /// With 5 MB per file and 10 backups, each log uses at most about 55 MB on disk, counting
        /// the active file.
        /// </summary>
        private const int LogBackupCount = 10;
        private const int MaxLogFileSizeInMBytes = 5;

        private readonly ILog syncLog;
        private readonly ILog pubNubLog;
        private readonly ILog firebaseLog;

        public LogFactory(IAppConfig appConfig)
        {
            // The cast assumes the default repository is a log4net Hierarchy.
            var hierarchy = (Hierarchy)LogManager.GetRepository();

            var syncLogger = CreateLogger(hierarchy, "SynchronizerLogger");
            var syncAppender = CreateAppender(appConfig.SynchronizerLogFileName);
            syncLogger.AddAppender(syncAppender);

            // Each logger gets its own Sentry appender instance.
            if (appConfig.BuildType != MiraLor.BuildType.Production)
            {
                var sentryAppender = CreateSentryAppender();
                syncLogger.AddAppender(sentryAppender);
            }

            syncLog = new LogImpl(syncLogger);

            var firebaseLogger = CreateLogger(hierarchy, "FirebaseLogger");
            var firebaseAppender = CreateAppender(appConfig.FirebaseLogFileName);
            firebaseLogger.AddAppender(firebaseAppender);

            if (appConfig.BuildType != MiraLor.BuildType.Production)
            {
                var sentryAppender = CreateSentryAppender();
                firebaseLogger.AddAppender(sentryAppender);
            }

            firebaseLog = new LogImpl(firebaseLogger);

            var pubNubLogger = CreateLogger(hierarchy, "PubNubLogger");
            var pubNubAppender = CreateAppender(appConfig.PubNubLogFileName);

            pubNubLogger.AddAppender(pubNubAppender);

            pubNubLog = new LogImpl(pubNubLogger);
        }

        public ILog GetLogger(Log.LoggerType type)
        {
            switch (type)
            {
                case Log.LoggerType.Synchronizer:
                return syncLog;
                case Log.LoggerType.PubNub:
                return pubNubLog;
                case Log.LoggerType.Firebase:
                return firebaseLog;
                // All three LoggerType members are handled; any other value throws.
                default: throw new InvalidOperationException("logger type was not found");
            }
        }

        private Logger CreateLogger(Hierarchy hierarchy, string loggerName)
        {
            var logger =  hierarchy.LoggerFactory.CreateLogger(hierarchy, loggerName);
            logger.Hierarchy = hierarchy;

            // Marks the repository as configured, so log4net does not treat it as unconfigured.
            logger.Repository.Configured = true;
            logger.Level = Level.All;

            return logger;
        }

        private RollingFileAppender CreateAppender(string fileName)
        {
            // MinimalLock opens the file only for each write, so other processes can reach it
            // between writes. Size rolling keeps at most LogBackupCount old files.
            var fileAppender = new RollingFileAppender
            {
                RollingStyle = RollingFileAppender.RollingMode.Size,
                File = fileName,
                AppendToFile = true,
                LockingModel = new FileAppender.MinimalLock(),
                MaximumFileSize = $"{MaxLogFileSizeInMBytes}MB",
                MaxSizeRollBackups = LogBackupCount,
                Layout = new log4net.Layout.PatternLayout(LogFormat),
            };

            // ActivateOptions applies the settings above; log4net appenders need this call before
            // they write.
            fileAppender.ActivateOptions();

            return fileAppender;
        }

        private SentryAppender CreateSentryAppender()
        {
            // Only Error and Fatal events reach Sentry.
            return new SentryAppender
            {
                Threshold = Level.Error,
            };
        }
    }
}
