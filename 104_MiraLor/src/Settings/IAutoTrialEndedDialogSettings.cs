/*
 * Persisted flag recording whether the automatic trial-ended dialog has been displayed.
 */
using QuareFen.Configuration.LocalStorageSettings;

namespace MiraLor.Settings
{
    [GenerateSettingsRepositoryExtensionMethods("IAutoTrialEndedDialogSettings")]
    public interface IAutoTrialEndedDialogSettings : ISettings
    {
        bool IsDisplayed { get; set; }
    }
}
