using System;
using System.IO;
using System.Linq;
using log4net.Core;
using MiraLor;
using SynchronizerApp.Configurations;
using Xunit;
using LoggerType = SynchronizerApp.Log.LoggerType;

namespace OfficeSuite.Tests.SynchronizerApp
{
    /// <summary>
    /// The synchroniser program's three logs (LogFactory) and its ILogger over the first. AppData's paths stand on the Windows package API
    /// (GetCurrentPackageFullName, through PathConstants), which Mono lacks, so they have no run-time test here.
    /// </summary>
    public class SynchronizerAppConfigurationTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "officesuite-syncconfig-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        private sealed class LogConfig : IAppConfig
        {
            public LogConfig(string folder, BuildType buildType)
            {
                SynchronizerLogFileName = Path.Combine(folder, "synchronizer.log");
                PubNubLogFileName = Path.Combine(folder, "pubnub.log");
                FirebaseLogFileName = Path.Combine(folder, "firebase.log");
                BuildType = buildType;
            }

            public string SynchronizerLogFileName { get; }
            public string PubNubLogFileName { get; }
            public string FirebaseLogFileName { get; }
            public BuildType BuildType { get; }
        }

        [Fact]
        public void EachLogWritesItsOwnFileAndOnlyATestBuildSendsErrorsToSentry()
        {
            Directory.CreateDirectory(folder);
            var config = new LogConfig(folder, BuildType.Test);
            var factory = new LogFactory(config);

            new global::SynchronizerApp.Logging.Logger(factory).LogInfo("sync started");
            factory.GetLogger(LoggerType.PubNub).Info("channel joined");

            Assert.Contains("sync started", ReadShared(config.SynchronizerLogFileName));
            Assert.DoesNotContain("sync started", ReadShared(config.PubNubLogFileName));
            Assert.Contains("channel joined", ReadShared(config.PubNubLogFileName));
            Assert.Contains(Appenders(factory, LoggerType.Synchronizer), a => a is Sentry.Log4Net.SentryAppender);
            Assert.Contains(Appenders(factory, LoggerType.Firebase), a => a is Sentry.Log4Net.SentryAppender);
            Assert.DoesNotContain(Appenders(factory, LoggerType.PubNub), a => a is Sentry.Log4Net.SentryAppender);

            var production = new LogFactory(new LogConfig(folder, BuildType.Production));
            Assert.DoesNotContain(Appenders(production, LoggerType.Synchronizer), a => a is Sentry.Log4Net.SentryAppender);
            Assert.Throws<InvalidOperationException>(() => production.GetLogger((LoggerType)99));
        }

        private static log4net.Appender.IAppender[] Appenders(LogFactory factory, LoggerType type) =>
            ((IAppenderAttachable)factory.GetLogger(type).Logger).Appenders.OfType<log4net.Appender.IAppender>().ToArray();

        private static string ReadShared(string file)
        {
            using (var stream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (var reader = new StreamReader(stream))
                return reader.ReadToEnd();
        }
    }
}
