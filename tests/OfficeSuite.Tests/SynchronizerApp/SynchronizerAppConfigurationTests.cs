using System;
using System.IO;
using System.Linq;
using CommonServiceLocator;
using log4net.Core;
using MiraLor;
using QuareFen.Platform;
using QuareFen.Storage.SQLite.Migrations;
using QuareFen.Windows;
using Synchronizer.Storage.Data;
using Synchronizer.Storage.Migrations;
using Synchronizer.Storage.Repository;
using SynchronizerApp.Configurations;
using Xunit;
using LoggerType = SynchronizerApp.Log.LoggerType;

namespace OfficeSuite.Tests.SynchronizerApp
{
    /// <summary>
    /// The synchroniser program's three logs (LogFactory) and its ILogger over the first, and AppData's databases under the
    /// synchroniser's data folder (a desktop install's, whose local data folder Mono reads from XDG_DATA_HOME).
    /// </summary>
    [Collection(nameof(ServiceLocator))]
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

        [Fact]
        public void TheStartsMigrationsGiveEachDatabaseItsOwnFileInTheSynchroniserFolder()
        {
            DeploymentTypeDetector.RegisterDetectAction(() => DeploymentType.Desktop);
            string oldDataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", folder);
            try
            {
                // AppData as the program registers it for the databases, migrated as its start does.
                var appData = new AppData();
                new MigrationsExecutor(new MigrationService(new SQLiteDbMigrationConnectionProvider(), null),
                    new SynchronizerDatabaseDefinitionsProvider(new SyncMigrationsScriptLoader(), appData)).Migrate();

                Assert.StartsWith(folder, PathConstants.SynchronizerDataDirectory);
                Assert.All(new[] { "sync.db", "settings.db", "gcm.db", "cache.db" },
                    name => Assert.True(File.Exists(Path.Combine(PathConstants.SynchronizerDataDirectory, name)), name));
                Assert.Equal(5, new[] { appData.SyncDbConnectionString, appData.SettingsDbConnectionString, appData.GcmDBConnectionString,
                    appData.CacheDbConnectionString, appData.RecentFilesDbConnectionString }.Distinct().Count());

                new SettingsRepository(new SettingsDbContextFactory(appData)).SetSyncPaused(true);
                Assert.True(new SettingsRepository(new SettingsDbContextFactory(new AppData())).GetSyncPaused());
            }
            finally
            {
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", oldDataHome);
            }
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
