/*
 * Reads and writes the application-mode settings held in the shared settings repository. The
 * one-off flag and edition are fetched from the repository again on every property read. The
 * premium-expired flag is read and written straight through it. UpdateOneOffSettings changes both
 * one-off values on one read definition and writes that object back once.
 */
using QuareFen.Configuration.LocalStorageSettings;
using OfficeSuite.Settings;

namespace MiraLor.AppMode
{
    public class ApplicationModeSettings : IApplicationModeSettings
    {
        private readonly ISharedSettingsRepository officeSuiteSettingsRepository;

        public ApplicationModeSettings(ISharedSettingsRepository officeSuiteSettingsRepository) =>
            this.officeSuiteSettingsRepository = officeSuiteSettingsRepository;

        public bool IsOneOff => ReadApplicationModeSettings().IsOneOff;

        public string OneOffEdition => ReadApplicationModeSettings().OneOffEdition;

        public bool IsPremiumExpired
        {
            get => officeSuiteSettingsRepository.Read<IApplicationModeSettingsDefinition>().IsPremiumExpired;

            // The setter hands the repository a callback that assigns only IsPremiumExpired on the
            // settings object it receives.
            set => officeSuiteSettingsRepository.Write(settings => settings.IsPremiumExpired = value);
        }
        
        public void UpdateOneOffSettings(bool isOneOff, string oneOffEdition)
        {
            // Both one-off values are set on the same definition before a single Write, so they
            // are stored together rather than in two separate writes.
            var settings = officeSuiteSettingsRepository.Read<IApplicationModeSettingsDefinition>();
            settings.IsOneOff = isOneOff;
            settings.OneOffEdition = oneOffEdition;
            officeSuiteSettingsRepository.Write(settings);
        }

        private IApplicationModeSettingsDefinition ReadApplicationModeSettings() =>
            officeSuiteSettingsRepository.Read<IApplicationModeSettingsDefinition>();
    }
}
