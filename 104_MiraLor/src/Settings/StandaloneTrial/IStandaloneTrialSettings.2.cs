/*
 * One part of a partial settings interface; it stores the consumed in-app ids together in one
 * string.
 */
using QuareFen.Configuration.LocalStorageSettings;

namespace MiraLor.Settings.StandaloneTrial
{
    [GenerateSettingsRepositoryExtensionMethods("IStandaloneTrialSettings")]
    public partial interface IStandaloneTrialSettings : ISettings
    {
        string ConsumedInApps { get; set; }
    }
}
