using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using MiraLor.ModulesAdapters.Core.Definitions;
using MiraLor;
using MiraLor.Controls.SideBars.ThemesSideBar;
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
    /// The word processor's settings migrator: the proofing options still stored in their older binary form move to
    /// the JSON value, and the binary one is cleared; the theme colour sets of the older module settings file move
    /// into the typed theme settings.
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
        public void BinaryProofingOptionsMoveToJson()
        {
            byte[] binary;
            using (var stream = new MemoryStream())
            {
                new BinaryFormatter().Serialize(stream, new DialogProofOptionsSettings
                {
                    AutoCorrectSettingsList = new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>("ReplaceText", "True") },
                });
                binary = stream.ToArray();
            }

            using (var repository = new SettingsRepository(Path.Combine(folder, "documents-settings.dat"), true, null))
            {
                var settings = repository.Read<IApplicationSettings>();
                settings.ObsoleteDialogProofOptionsSettings = binary;
                repository.Write(settings);

                new DocumentsSettingsMigrator(Path.Combine(folder, "settings.dat"), Path.Combine(folder, "documentsSettings.dat"),
                        Path.Combine(folder, "settings.json"), Path.Combine(folder, "documentsSettings.json"))
                    .MigrateSettingsIfNecessary(repository, CancellationToken.None);

                var read = repository.Read<IApplicationSettings>();
                var options = ObjectSerializer.DeserializeFromJson(read.DialogProofOptionsSettings, DocumentsJsonSourceGenerationContext.Default.DialogProofOptionsSettings2);
                Assert.Equal(new[] { new KeyValuePair<string, string>("ReplaceText", "True") }, options.AutoCorrectSettingsList);
                Assert.Null(read.ObsoleteDialogProofOptionsSettings);
            }
        }
    
        /// <summary>
        /// The second migration copies the document theme colour sets that the older module settings file (read through
        /// dynamic, as SharedSettings) holds into the typed theme settings, in the binary form that the fourth one then
        /// moves on to JSON.
        /// </summary>
        [Fact]
        public void ModuleSettingsThemeColorSetsMoveToTheThemeSettings()
        {
            string moduleSettingsFile = Path.Combine(folder, "documentsSettings.dat");
            dynamic stored = new SharedSettings(moduleSettingsFile);
            stored.Themes.SavedThemeColorSets = new List<ThemeColorSetSettings> { new ThemeColorSetSettings { ThemeSetName = "Harbour", Colors = new[] { 0x112233, 0x445566 } } };
            stored.Save();

            using (var repository = new SettingsRepository(Path.Combine(folder, "documents-settings.dat"), true, null))
            {
                new DocumentsSettingsMigration_2 { ModuleSettings = new SharedSettings(moduleSettingsFile) }.Execute(repository);

                byte[] binary = repository.Read<IThemeSettings>().ObsoleteSavedThemeColorSets;
                using (var stream = new MemoryStream(binary))
                {
                    var sets = (List<ThemeColorSetSettings>)new BinaryFormatter().Deserialize(stream);
                    Assert.Equal("Harbour", Assert.Single(sets).ThemeSetName);
                    Assert.Equal(new[] { 0x112233, 0x445566 }, sets[0].Colors);
                }
            }
        }
    }
}
