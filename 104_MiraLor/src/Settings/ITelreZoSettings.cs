/*
 * Internal persisted settings recording when the download-drive card and the drive card were
 * closed, and whether "not now" was chosen during drive setup.
 */
using System;
using QuareFen.Configuration.LocalStorageSettings;

namespace MiraLor.Settings;

[GenerateSettingsRepositoryExtensionMethods(nameof(ITelreZoSettings))]
internal interface ITelreZoSettings : ISettings
{
    public DateTime DownloadDriveCardClosedDateTime { get; set; }

    public DateTime DriveCardClosedDateTime { get; set; }

    public bool SetupDriveNotNowSelected { get; set; }
}
