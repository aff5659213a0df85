/*
 * Local-storage settings holding the trial-expired dialog data as one string.
 */
using QuareFen.Configuration.LocalStorageSettings;

namespace MiraLor.Settings;

[GenerateSettingsRepositoryExtensionMethods("ITrialExpiredDialogSettings")]
public interface ITrialExpiredDialogSettings : ISettings
{
    string DialogData { get; set; }
}
