/*
 * Persisted UTC time of the first start with a trial included.
 */
using QuareFen.Configuration.LocalStorageSettings;
using System;

namespace MiraLor.Settings
{
    [GenerateSettingsRepositoryExtensionMethods("ITrialDialogSettings")]
    public interface ITrialDialogSettings : ISettings
    {
        DateTime FirstStartWithTrialIncludedUtc { get; set; }
    }
}
