/*
 * Persisted tip-of-the-day state: the current tip number and when the dialog was last displayed.
 */
using System;
using QuareFen.Configuration.LocalStorageSettings;

namespace MiraLor.Settings;

[GenerateSettingsRepositoryExtensionMethods(nameof(ITipOfTheDayDialogSettings))]
public interface ITipOfTheDayDialogSettings : ISettings
{
    int TipNumber { get; set; }
    DateTime LastTimeDisplayed { get; set; }
}
