namespace Spreadsheet.Settings.Migrations
{
    using System;
    using System.Text.Json.Serialization.Metadata;

    using QuareFen.Configuration.LocalStorageSettings;
    using QuareFen.Serialization;

    using MiraLor.Settings.Migrations;

    using Spreadsheet.Serialization;

    /// <summary>
    /// Moves each preference that IApplicationSettings still holds in its older binary form (an Obsolete* value)
    /// to the JSON value that ExcelSettingsService reads, and clears the binary one.
    /// </summary>
    internal class SheetsSettingsMigration_1 : SettingsMigrationBase
    {
        public override void Execute(ISettingsRepository settingsRepository)
        {
            // Each value is moved on its own, so one that fails to read is logged and the others still move.
            RunSafelyAndLogOnFail(() => Migrate(settingsRepository, s => s.ObsoleteLastUserMargins, (s, v) => { s.ObsoleteLastUserMargins = null; s.LastUserMargins = v; }, SheetsJsonSourceGenerationContext.Default.MarginSettings));
            RunSafelyAndLogOnFail(() => Migrate(settingsRepository, s => s.ObsoleteLastUserPrintScaling, (s, v) => { s.ObsoleteLastUserPrintScaling = null; s.LastUserPrintScaling = v; }, SheetsJsonSourceGenerationContext.Default.PrintScaleSettings));
            RunSafelyAndLogOnFail(() => Migrate(settingsRepository, s => s.ObsoleteLastUserPageSettings, (s, v) => { s.ObsoleteLastUserPageSettings = null; s.LastUserPageSettings = v; }, SheetsJsonSourceGenerationContext.Default.PageSettings));
            RunSafelyAndLogOnFail(() => Migrate(settingsRepository, s => s.ObsoleteKeyEnterDirection, (s, v) => { s.ObsoleteKeyEnterDirection = null; s.KeyEnterDirection = v; }, SheetsJsonSourceGenerationContext.Default.EnterKeyDirectionSetting));
            RunSafelyAndLogOnFail(() => Migrate(settingsRepository, s => s.ObsoleteInsertPasteSettings, (s, v) => { s.ObsoleteInsertPasteSettings = null; s.InsertPasteSettings = v; }, SheetsJsonSourceGenerationContext.Default.CanInsertPasteCellsSetting));
            RunSafelyAndLogOnFail(() => Migrate(settingsRepository, s => s.ObsoleteAutoComplete, (s, v) => { s.ObsoleteAutoComplete = null; s.AutoComplete = v; }, SheetsJsonSourceGenerationContext.Default.AutoCompleteSettings));
            RunSafelyAndLogOnFail(() => Migrate(settingsRepository, s => s.ObsoleteUseLocalizedFunctions, (s, v) => { s.ObsoleteUseLocalizedFunctions = null; s.UseLocalizedFunctions = v; }, SheetsJsonSourceGenerationContext.Default.UseLocalizedFunctionsSettings));
            RunSafelyAndLogOnFail(() => Migrate(settingsRepository, s => s.ObsoleteShowLocalizationSettingsBanderol, (s, v) => { s.ObsoleteShowLocalizationSettingsBanderol = null; s.ShowLocalizationSettingsBanderol = v; }, SheetsJsonSourceGenerationContext.Default.ShowLocalizationSettingsBanderolSettings));
        }

        /// <summary>
        /// An empty binary value has nothing to move: the JSON value is left as it is.
        /// </summary>
        private static void Migrate<T>(ISettingsRepository settingsRepository, Func<IApplicationSettings, byte[]> obsolete,
            Action<IApplicationSettings, string> store, JsonTypeInfo<T> typeInfo)
        {
            IApplicationSettings settings = settingsRepository.Read<IApplicationSettings>();
            byte[] binary = obsolete(settings);
            if (binary == null || binary.Length == 0)
            {
                return;
            }

            T value = DeserializeFromBinary<T>(binary);
            store(settings, value == null ? null : ObjectSerializer.SerializeToJson(value, typeInfo));
            settingsRepository.Write(settings);
        }
    }
}
