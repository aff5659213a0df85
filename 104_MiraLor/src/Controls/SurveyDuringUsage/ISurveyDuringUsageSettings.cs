/*
 * Persisted survey counters and timestamps: launch count, first launch and last close-click times
 * in UTC, close-click count, and whether the survey was taken. The version it was taken for and
 * the current survey version are stored separately as unsigned numbers.
 */
using System;
using QuareFen.Configuration.LocalStorageSettings;

namespace MiraLor.Controls.SurveyDuringUsage
{
    [GenerateSettingsRepositoryExtensionMethods("SurveyDuringUsage")]
    public interface ISurveyDuringUsageSettings : ISettings
    {
        int ProductLaunches { get; set; }
        DateTime FirstLaunchDateUtc { get; set; }
        DateTime LastCloseClickDateUtc { get; set; }
        bool SurveyAlreadyTaken { get; set; }
        uint SurveyAlreadyTakenVersion { get; set; }
        uint CurrentSurveyVersion { get; set; }
        int CloseClickCount { get; set; }
    }
}
