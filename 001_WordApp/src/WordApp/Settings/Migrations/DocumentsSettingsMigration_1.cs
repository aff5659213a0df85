namespace WordApp.Settings.Migrations
{
    using QuareFen.Configuration.LocalStorageSettings;

    using MiraLor.ModulesAdapters.Core.Definitions;
    using MiraLor.Settings.Migrations;

    /// <summary>
    /// First settings migration: copies the proofing dialog's options from the old module settings store into
    /// IApplicationSettings, in the binary form that the fourth migration moves on to JSON.
    /// </summary>
    internal class DocumentsSettingsMigration_1 : DynamicSettingsMigration
    {
        public override void Execute(ISettingsRepository settingsRepository)
        {
            // Without the old module store there is nothing to copy, and the typed settings stay as they are.
            if (ModuleSettings != null)
            {
                RunSafelyAndLogOnFail(() => MigrateDialogProofOptionsSettings(settingsRepository));
            }
        }

        private void MigrateDialogProofOptionsSettings(ISettingsRepository settingsRepository)
        {
            DialogProofOptionsSettings options = (DialogProofOptionsSettings)ModuleSettings.DialogProofOptionsSettings;
            // With no options stored, the binary value is left as it is.
            if (options == null)
            {
                return;
            }

            IApplicationSettings settings = settingsRepository.Read<IApplicationSettings>();
            settings.ObsoleteDialogProofOptionsSettings = SerializeToBinary(options);
            settingsRepository.Write(settings);
        }
    }
}
