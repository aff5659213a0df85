/*
 * Settings for the one-off state, the one-off edition and the premium-expired flag. The attribute
 * asks for repository extension methods named after IApplicationModeSettings.
 */
#nullable enable

using QuareFen.Configuration.LocalStorageSettings;

namespace MiraLor.AppMode
{
    [GenerateSettingsRepositoryExtensionMethods(nameof(IApplicationModeSettings))]
    interface IApplicationModeSettingsDefinition : ISettings
    {
        bool IsOneOff { get; set; }

        string OneOffEdition { get; set; }

        bool IsPremiumExpired { get; set; }
    }
}
