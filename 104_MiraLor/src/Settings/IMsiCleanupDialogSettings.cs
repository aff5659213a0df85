/*
 * Persisted counters for the MSI cleanup dialog: its total display count, its last display time in
 * UTC, and how often its welcome step was shown.
 */
using System;
using QuareFen.Configuration.LocalStorageSettings;

namespace MiraLor.Settings;

[GenerateSettingsRepositoryExtensionMethods(nameof(IMsiCleanupDialogSettings))]
public interface IMsiCleanupDialogSettings : ISettings
{
    int DisplayCount { get; set; }
    DateTime LastDisplayedUtc { get; set; }
    int WelcomeStepDisplayCount { get; set; }
}
