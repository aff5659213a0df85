/*
 * Persisted product-rating state: launch count, first launch date, how many times and when the
 * rate dialog was last shown, the stored version and whether it was rated.
 */
using System;
using QuareFen.Configuration.LocalStorageSettings;

namespace MiraLor.RateService;

/// <summary>
/// User-visible rate-product UI state.
/// </summary>
[GenerateSettingsRepositoryExtensionMethods("ProductRating")]
internal interface IRateProductSettings : ISettings
{
    int ProductLaunches { set; get; }

    /// <summary>
    /// Held as a long rather than a DateTime, unlike LastDisplay.
    /// </summary>
    long FirstLaunchDate { set; get; }

    int RateDialogDisplays { set; get; }

    DateTime LastDisplay { set; get; }

    /// <summary>
    /// Held as a string here, whereas IRateProductSettingsProvider exposes the stored version as a
    /// System.Version.
    /// </summary>
    string Version { set; get; }

    bool VersionAlreadyRated { set; get; }
}
