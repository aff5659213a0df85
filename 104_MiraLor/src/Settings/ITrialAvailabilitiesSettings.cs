/*
 * Persisted in-app trial availabilities, kept as one string, together with an id and the UTC time
 * of the last refresh.
 */
using System;
using QuareFen.Configuration.LocalStorageSettings;

namespace MiraLor.Settings;

[GenerateSettingsRepositoryExtensionMethods(nameof(ITrialAvailabilitiesSettings))]
public interface ITrialAvailabilitiesSettings : ISettings
{
    string Id { get; set; }
    DateTime LastRefreshUtc { get; set; }
    string InAppsTrialAvailabilities { get; set; }
}
