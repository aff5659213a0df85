/*
 * Persisted platform warning state: a skip flag, how many times it was shown, and the last display
 * time.
 */
using QuareFen.Configuration.LocalStorageSettings;
using System;

namespace MiraLor.Settings
{
    [GenerateSettingsRepositoryExtensionMethods("IPlatformWarningSettings")]
    public interface IPlatformWarningSettings : ISettings
    {
        bool SkipWarning { get; set; }
        int DisplayCount { get; set; }
        DateTime LastDisplay { get; set; }
    }
}
