/*
 * Persisted display count and last display time for the startup login prompt.
 */
using QuareFen.Configuration.LocalStorageSettings;
using System;

namespace MiraLor.Settings
{
    [GenerateSettingsRepositoryExtensionMethods("IStartupLoginSettings")]
    public interface IStartupLoginSettings : ISettings
    {
        int DisplayCount { get; set; }
        DateTime LastDisplayed { get; set; }
    }
}
