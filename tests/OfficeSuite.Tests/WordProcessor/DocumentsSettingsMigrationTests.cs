using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using MiraLor.ModulesAdapters.Core.Definitions;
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
    /// the JSON value, and the binary one is cleared.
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
    }
}
