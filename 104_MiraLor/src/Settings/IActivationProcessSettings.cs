using QuareFen.Configuration.LocalStorageSettings;

namespace MiraLor.Settings
{
    /// <summary>
    /// Setting for handling process of the app.
    /// </summary>
    [GenerateSettingsRepositoryExtensionMethods("IActivationProcessSettings")]
    public interface IActivationProcessSettings : ISettings
    {
        /// <summary>
        /// Process ID that displayed the activation promotion.
        /// </summary>
        int ActivatedProcessId { get; set; }

        /// <summary>
        /// Process type.
        /// </summary>
        ActivationProcessType ActivationType { get; set; }
    }
}
