/*
 * Copies values from the older suite-wide configuration, OfficeSuiteConfiguration.Module.ReadOnly,
 * into five repository-backed settings objects. Caption labels and caption number formats become
 * JSON strings, and what's-new, tip-of-the-day, promotions and onboarding values are copied field
 * by field. Execute passes each step to RunSafelyAndLogOnFail as a separate delegate. Each step
 * reads its target type from the repository, assigns the fields, and writes the object back.
 * Unlike the earlier dynamic migration, Execute has no null guard around its source.
 */
using DocumentLibrary;
using MiraLor.Controls;
using MiraLor.Settings.Migrations;
using MiraLor.Settings;
using MiraLor.Dialogs;
using System.Linq;
using System.Windows;
using QuareFen.Configuration;
using QuareFen.Configuration.LocalStorageSettings;
using QuareFen.Serialization;
using WordApp.Serialization;

namespace WordApp.Settings.Migrations;

internal class DocumentsSettingsMigration_3 : JsonSettingsMigration
{
    public DocumentsSettingsMigration_3()
    {

    }

    public override void Execute(ISettingsRepository settingsRepository)
    {
        // The documents settings are fetched once here and captured by the first delegate. The
        // other four sources are read inside their own lambdas only when those lambdas run.
        IDocumentsSettings documentsSettings = OfficeSuiteConfiguration.Module.ReadOnly.DocumentsApp;

        RunSafelyAndLogOnFail(() => MigrateDocumentsSettings(settingsRepository, documentsSettings));
        RunSafelyAndLogOnFail(() => MigrateWhatIsNewsSettings(settingsRepository, OfficeSuiteConfiguration.Module.ReadOnly.WhatIsNew));
        RunSafelyAndLogOnFail(() => MigrateTipOfTheDayDialogSettings(settingsRepository, OfficeSuiteConfiguration.Module.ReadOnly.TipOfTheDay));
        RunSafelyAndLogOnFail(() => MigratePromotionsAdmissionSettings(settingsRepository, OfficeSuiteConfiguration.Module.ReadOnly.PromotionsAdmission));
        RunSafelyAndLogOnFail(() => MigrateWelcomeOnboardingDialogSettings(settingsRepository, OfficeSuiteConfiguration.Module.ReadOnly.WelcomeOnboarding));
    }

    #region DocumentsApp

    private void MigrateDocumentsSettings(ISettingsRepository settingsRepository, IDocumentsSettings documentsSettings)
    {
        var readOnly = settingsRepository.Read<IApplicationSettings>();
        // ToList materializes the caption labels before serializing them. This call passes no
        // type-info argument, unlike the next line.
        readOnly.CustomCaptionLabels = ObjectSerializer.SerializeToJson(documentsSettings.CustomCaptionLabels.ToList());
        // Serializes the number formats with the app's source-generated type info for
        // List<ICaptionSettings>.
        readOnly.LastUsedCaptionNumberFormats = ObjectSerializer.SerializeToJson(documentsSettings.LastUsedCaptionNumberFormats.ToList(), DocumentsJsonSourceGenerationContext.Default.ListICaptionSettings);

        settingsRepository.Write(readOnly);
    }

    #endregion

    #region ISettings

    private void MigrateWhatIsNewsSettings(ISettingsRepository settingsRepository, IOldWhatIsNewSettings oldWhatIsNewSettings)
    {
        IWhatIsNewSettings readOnly = settingsRepository.Read<IWhatIsNewSettings>();
        // Only ShowedVersion moves across; no other what's-new field is touched.
        readOnly.ShowedVersion = oldWhatIsNewSettings.ShowedVersion;

        settingsRepository.Write(readOnly);
    }

    private void MigrateTipOfTheDayDialogSettings(ISettingsRepository settingsRepository, IOldTipOfTheDayDialogSettings oldTipOfTheDayDialogSettings)
    {
        ITipOfTheDayDialogSettings readOnly = settingsRepository.Read<ITipOfTheDayDialogSettings>();
        readOnly.TipNumber = oldTipOfTheDayDialogSettings.TipNumber;
        // The tip number and the time it was last shown are copied together into the same object,
        // so both reach the repository in one write.
        readOnly.LastTimeDisplayed = oldTipOfTheDayDialogSettings.LastTimeDisplayed;

        settingsRepository.Write(readOnly);
    }

    private void MigratePromotionsAdmissionSettings(ISettingsRepository settingsRepository, IOldPromotionsAdmissionSettings oldPromotionsAdmissionSettings)
    {
        IPromotionsAdmissionSettings readOnly = settingsRepository.Read<IPromotionsAdmissionSettings>();
        // Copies AllowForVersion unchanged, with no conversion or check.
        readOnly.AllowForVersion = oldPromotionsAdmissionSettings.AllowForVersion;

        settingsRepository.Write(readOnly);
    }

    private void MigrateWelcomeOnboardingDialogSettings(ISettingsRepository settingsRepository, IOldWelcomeOnboardingDialogSettings oldWelcomeOnboardingDialogSettings)
    {
        IWelcomeOnboardingDialogSettings readOnly = settingsRepository.Read<IWelcomeOnboardingDialogSettings>();
        // Copies only the displayed flag for the onboarding dialog.
        readOnly.IsOnboardingDisplayed = oldWelcomeOnboardingDialogSettings.IsOnboardingDisplayed;

        settingsRepository.Write(readOnly);
    }

    #endregion
}
#pragma warning restore CS0618
