using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using QuareFen.Configuration.LocalStorageSettings;
using QuareFen.Serialization;
using Spreadsheet;
using Spreadsheet.Serialization;
using Spreadsheet.Settings;
using Spreadsheet.Settings.Migrations;
using Xunit;

namespace OfficeSuite.Tests.Spreadsheet
{
    /// <summary>
    /// The spreadsheet's settings migrator, as its DependencyConfig registers it: a preference still stored in its
    /// older binary form moves to the JSON value that ExcelSettingsService reads, and the binary one is cleared.
    /// </summary>
    public class SheetsSettingsMigrationTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "officesuite-sheets-migration-" + Guid.NewGuid().ToString("N"));

        public SheetsSettingsMigrationTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        private static byte[] ToBinary(object value)
        {
            using (var stream = new MemoryStream())
            {
                new BinaryFormatter().Serialize(stream, value);
                return stream.ToArray();
            }
        }

        [Fact]
        public void BinaryPreferencesMoveToJsonAndAnUnreadableOneStaysWhileTheOthersMove()
        {
            using (var repository = new SettingsRepository(Path.Combine(folder, "sheets-settings.dat"), true, null))
            {
                repository.Write((IApplicationSettings settings) =>
                {
                    settings.ObsoleteLastUserMargins = ToBinary(new MarginSettings { Top = 1.5, Left = 0.7 });
                    settings.ObsoleteKeyEnterDirection = new byte[] { 1, 2, 3 };
                    settings.KeyEnterDirection = "{\"Key\":1}";
                    settings.ObsoleteAutoComplete = ToBinary(new AutoCompleteSettings { AutoComplete = true });
                    settings.UseLocalizedFunctions = "{\"UseLocalizedFunctions\":true}";
                });

                new SheetsSettingsMigrator(Path.Combine(folder, "settings.dat"), Path.Combine(folder, "sheetsSettings.dat"),
                        Path.Combine(folder, "settings.json"), Path.Combine(folder, "sheetsSettings.json"))
                    .MigrateSettingsIfNecessary(repository, CancellationToken.None);

                var read = repository.Read<IApplicationSettings>(DataLoadingMode.FromDisk);
                var margins = ObjectSerializer.DeserializeFromJson(read.LastUserMargins, SheetsJsonSourceGenerationContext.Default.MarginSettings);
                Assert.True(margins.ValueEquals(new MarginSettings { Top = 1.5, Left = 0.7 }));
                Assert.Null(read.ObsoleteLastUserMargins);
                Assert.True(ObjectSerializer.DeserializeFromJson(read.AutoComplete, SheetsJsonSourceGenerationContext.Default.AutoCompleteSettings).AutoComplete);
                Assert.Null(read.ObsoleteAutoComplete);

                // The unreadable binary value is left where it was, and so is the JSON value it would have replaced.
                Assert.Equal(new byte[] { 1, 2, 3 }, read.ObsoleteKeyEnterDirection);
                Assert.Equal("{\"Key\":1}", read.KeyEnterDirection);

                // A preference with no binary value keeps its JSON value.
                Assert.Equal("{\"UseLocalizedFunctions\":true}", read.UseLocalizedFunctions);
            }
        }
    }
}
