/*
 * Persisted settings for the go-premium dialog: when it was last displayed and how many times it
 * has been viewed.
 */
using System;
using QuareFen.Configuration.LocalStorageSettings;

namespace MiraLor.Settings;

[GenerateSettingsRepositoryExtensionMethods(nameof(IGoPremiumDialogSettings))]
public interface IGoPremiumDialogSettings : ISettings
{
    DateTime LastTimeDisplay { get; set; }
    int CountOfViews { get; set; }
}
