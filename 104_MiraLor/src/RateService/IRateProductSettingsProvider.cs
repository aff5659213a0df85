/*
 * Mirrors the rating counters and dates of IRateProductSettings, but types the stored version as
 * System.Version rather than a string.
 */
using System;

namespace MiraLor.RateService
{
    public interface IRateProductSettingsProvider
    {
        int ProductLaunches { set; get; }

        long FirstLaunchDate { set; get; }

        int RateDialogDisplays { set; get; }

        DateTime LastDisplay { get; set; }

        Version LastStoredVersion { set; get; }

        bool VersionAlreadyRated { set; get; }
    }
}
