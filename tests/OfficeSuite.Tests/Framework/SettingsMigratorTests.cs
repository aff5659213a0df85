using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using OfficeSuite.Settings.Migrations;
using QuareFen.Configuration.LocalStorageSettings;
using Xunit;

namespace OfficeSuite.Tests.Framework
{
    public class SettingsMigratorTests : IDisposable
    {
        private static readonly List<string> Ran = new List<string>();
        private readonly string file = Path.Combine(Path.GetTempPath(), "officesuite-migrate-" + Guid.NewGuid().ToString("N") + ".db");

        public void Dispose()
        {
            if (File.Exists(file))
            {
                File.Delete(file);
            }
        }

        private class First : ISettingsMigration
        {
            public void Execute(ISettingsRepository settingsRepository) => Ran.Add("1");
        }

        private class Second : ISettingsMigration
        {
            public void Execute(ISettingsRepository settingsRepository)
            {
                Ran.Add("2");
                throw new InvalidOperationException("a failing step is logged and skipped");
            }
        }

        private class Migrator : SettingsMigrator
        {
            public bool SourceExists = true;

            public Migrator() : base(new IMigrationDefinition[] { new MigrationDefinition<Second>(2), new MigrationDefinition<First>(1) })
            {
            }

            protected override bool DoesMigrationSourceExists() => SourceExists;
        }

        [Fact]
        public void PendingMigrationsRunOnceInVersionOrderAndTheStoredVersionThenSkipsThem()
        {
            Ran.Clear();
            using (var repository = new SettingsRepository(file, true, null))
            {
                var migrator = new Migrator();
                migrator.MigrateSettingsIfNecessary(repository, CancellationToken.None);
                Assert.Equal(new[] { "1", "2" }, Ran);

                migrator.MigrateSettingsIfNecessary(repository, CancellationToken.None);
                Assert.Equal(2, Ran.Count);
            }
        }

        [Fact]
        public void WithNoSourceOrACancelledTokenNoMigrationRuns()
        {
            Ran.Clear();
            using (var repository = new SettingsRepository(file, true, null))
            {
                var cancelled = new CancellationTokenSource();
                cancelled.Cancel();
                Assert.Throws<OperationCanceledException>(() => new Migrator().MigrateSettingsIfNecessary(repository, cancelled.Token));

                new Migrator { SourceExists = false }.MigrateSettingsIfNecessary(repository, CancellationToken.None);
                new Migrator().MigrateSettingsIfNecessary(repository, CancellationToken.None);
                Assert.Empty(Ran);
            }
        }
    }
}
