/*
 * Persisted flag for whether the welcome onboarding has been displayed.
 */
using QuareFen.Configuration.LocalStorageSettings;

namespace MiraLor.Settings
{
    [GenerateSettingsRepositoryExtensionMethods("IWelcomeOnboardingDialogSettings")]
    public interface IWelcomeOnboardingDialogSettings : ISettings
    {
        bool IsOnboardingDisplayed { get; set; }
    }
}
