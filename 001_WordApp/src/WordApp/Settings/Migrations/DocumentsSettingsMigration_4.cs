/*
 * Moves the document module's dialog proof options from an obsolete binary settings field into a
 * JSON field. Execute passes each of three steps, one at a time, to RunSafelyAndLogOnFail, along
 * with the lambda's text as a label. The proof options step reads the shared settings, rewrites
 * them, and writes them back through the same repository.
 */
namespace WordApp.Settings.Migrations
{
    using System.Text.Json;

    using QuareFen.Configuration.LocalStorageSettings;
    using QuareFen.Serialization;

    using MiraLor.ModulesAdapters.Core.Definitions;
    using MiraLor.Settings.Migrations;

    internal class DocumentsSettingsMigration_4 : BinaryPropertiesToJsonSettingsMigration
    {
        public override void Execute(
            ISettingsRepository settingsRepository)
        {
            RunSafelyAndLogOnFail(
                () => MigrateSavedThemeColorSets(settingsRepository),
                "() => MigrateSavedThemeColorSets(settingsRepository)");

            RunSafelyAndLogOnFail(
                () => MigrateSavedThemeFontSets(settingsRepository),
                "() => MigrateSavedThemeFontSets(settingsRepository)");

            RunSafelyAndLogOnFail(
                () => MigrateDialogProofOptionsSettings(settingsRepository),
                "() => MigrateDialogProofOptionsSettings(settingsRepository)");
        }

        protected void MigrateDialogProofOptionsSettings(
            ISettingsRepository settingsRepository)
        {
            var sharedSettings =
                settingsRepository
                .Read<IApplicationSettings>();

            var dialogProofOptionsBinary =
                sharedSettings
                .ObsoleteDialogProofOptionsSettings;

            // With no binary data there is nothing to convert, so the settings are not written.
            // Once the field is cleared below, a second run does nothing.
            if (dialogProofOptionsBinary is null
                || dialogProofOptionsBinary.Length == 0)
            {
                return;
            }

            var obsoleteSettings =
                DeserializeFromBinary<DialogProofOptionsSettings>(
                    dialogProofOptionsBinary
                );

            // Only the four lists carry over. The JSON type information comes from the
            // source-generated context, so serialization does not rely on reflection.
            var dialogProofOptionsJson =
                ObjectSerializer.SerializeToJson(
                    new DialogProofOptionsSettings2
                    {
                        AutoCorrectSettingsList =
                            obsoleteSettings.AutoCorrectSettingsList,
                        AutoFormatSettingsList =
                            obsoleteSettings.AutoFormatSettingsList,
                        CorrectSpellingSettingsList =
                            obsoleteSettings.CorrectSpellingSettingsList,
                        SpellingOptionsSettingsList =
                            obsoleteSettings.SpellingOptionsSettingsList,
                        // LocalizedWordCount not required.
                    },
                    WordApp.Serialization.DocumentsJsonSourceGenerationContext.Default
                    .DialogProofOptionsSettings2);

            sharedSettings.DialogProofOptionsSettings =
                dialogProofOptionsJson;

            // The obsolete field is cleared only after the JSON value is set, and both changes
            // reach storage in the single Write below.
            sharedSettings.ObsoleteDialogProofOptionsSettings =
                null;

            settingsRepository.Write(sharedSettings);
        }
    }
}
