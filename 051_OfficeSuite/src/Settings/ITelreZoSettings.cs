/*
 * Declares a settings contract with two DateTime values for when drive cards were closed and a
 * SetupDriveNotNowSelected flag.
 */
using QuareFen.Configuration.LocalStorageSettings;
using System;

namespace OfficeSuite.Settings
{
    [GenerateSettingsRepositoryExtensionMethods("ITelreZoSettings")]
    public interface ITelreZoSettings:ISettings
    {
        DateTime DownloadDriveCardClosedDateTime { get; set; }

        DateTime DriveCardClosedDateTime { get; set; }

        bool SetupDriveNotNowSelected { get; set; }

    }
}
