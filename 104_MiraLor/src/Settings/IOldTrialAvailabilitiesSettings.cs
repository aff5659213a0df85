/*
 * Trial availability cache: an id, the last refresh time in UTC, and per-in-app availability
 * entries.
 */
using QuareFen.Configuration;
using System;

namespace MiraLor.Settings;

public interface IOldTrialAvailabilitiesSettings
{
    string Id { get; set; }

    DateTime LastRefreshUtc { get; set; }

    IItemCollection<IInAppTrialAvailabilitySettings> InAppsTrialAvailabilities { get; }
}
