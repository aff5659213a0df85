using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using MiraLor.ModulesAdapters.Core.Definitions;
using MiraLor.Utils.SharedSettings;
using QuareFen.Configuration.LocalStorageSettings;
using QuareFen.Serialization;
using WordApp.Serialization;
using WordApp.Settings;
using WordApp.Settings.Migrations;
using Xunit;

namespace OfficeSuite.Tests.WordProcessor
{
    /// <summary>
    /// The word processor's settings migrator, as its DependencyConfig registers it: the old module settings file's
    /// proofing options reach the JSON value through the binary one (the first migration writes it, the fourth moves it
    /// on and clears it).
    /// </summary>
    public class DocumentsSettingsMigrationTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "officesuite-documents-migration-" + Guid.NewGuid().ToString("N"));

        public DocumentsSettingsMigrationTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        [Fact]
        public void TheOldProofingOptionsEndAsJsonAndTheirBinaryFormIsCleared()
        {
            string module = Path.Combine(folder, "documentsSettings.dat");
            dynamic old = new SharedSettings(module);
            old.DialogProofOptionsSettings = new DialogProofOptionsSettings
            {
                AutoCorrectSettingsList = new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>("teh", "the") },
                SpellingOptionsSettingsList = new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>("IgnoreUppercase", "True") },
            };
            old.Save();

            using (var repository = new SettingsRepository(Path.Combine(folder, "documents-settings.dat"), true, null))
            {
                new DocumentsSettingsMigrator(Path.Combine(folder, "settings.dat"), module,
                        Path.Combine(folder, "settings.json"), Path.Combine(folder, "documentsSettings.json"))
                    .MigrateSettingsIfNecessary(repository, CancellationToken.None);

                var read = repository.Read<IApplicationSettings>();
                Assert.Null(read.ObsoleteDialogProofOptionsSettings);
                var options = ObjectSerializer.DeserializeFromJson(read.DialogProofOptionsSettings, DocumentsJsonSourceGenerationContext.Default.DialogProofOptionsSettings2);
                Assert.Equal(new KeyValuePair<string, string>("teh", "the"), Assert.Single(options.AutoCorrectSettingsList));
                Assert.Equal("IgnoreUppercase", Assert.Single(options.SpellingOptionsSettingsList).Key);
                Assert.Null(options.AutoFormatSettingsList);
            }
        }
    }
}
