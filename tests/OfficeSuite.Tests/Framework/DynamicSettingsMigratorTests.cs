using System;
using System.IO;
using System.Threading;
using MiraLor.Settings.Migrations;
using MiraLor.Utils.SharedSettings;
using OfficeSuite.Settings.Migrations;
using QuareFen.Configuration.LocalStorageSettings;
using Xunit;

namespace OfficeSuite.Tests.Framework
{
    /// <summary>
    /// 104's DynamicSettingsMigrator, the base of the word processor's and the spreadsheet's settings migrators: a
    /// migration is handed the old shared and module settings files, each read from its own path and only when it exists.
    /// </summary>
    public class DynamicSettingsMigratorTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "officesuite-dynamic-" + Guid.NewGuid().ToString("N"));

        private static object sharedSeen;
        private static object moduleSeen;

        public DynamicSettingsMigratorTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        private class Migration : DynamicSettingsMigration
        {
            public override void Execute(ISettingsRepository settingsRepository)
            {
                sharedSeen = DynamicSettings;
                moduleSeen = ModuleSettings;
            }
        }

        private class Migrator : DynamicSettingsMigrator
        {
            public Migrator(string shared, string module, string jsonShared, string jsonModule)
                : base(shared, module, jsonShared, jsonModule, new IMigrationDefinition[] { new MigrationDefinition<Migration>(1) })
            {
            }
        }

        [Fact]
        public void TheOldModuleSettingsReachTheMigrationAndAMissingSharedFileLeavesItsSettingsUnset()
        {
            string shared = Path.Combine(folder, "settings.dat");
            string module = Path.Combine(folder, "documents.dat");
            dynamic old = new SharedSettings(module);
            old.Ink.Width = 3;
            old.Save();

            using (var repository = new SettingsRepository(Path.Combine(folder, "documents-settings.db"), true, null))
            {
                new Migrator(shared, module, Path.Combine(folder, "settings.json"), Path.Combine(folder, "documents.json"))
                    .MigrateSettingsIfNecessary(repository, CancellationToken.None);
            }

            Assert.Null(sharedSeen);
            dynamic handed = Assert.IsType<SharedSettings>(moduleSeen);
            Assert.Equal(3, (int)handed.Ink.Width);
        }
    }
}
