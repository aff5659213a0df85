/*
 * Disposable facade over the survey settings with the same fields, except for a single
 * SurveyVersion in place of the two stored versions. It also exposes a SurveyAlreadyTakenChanged
 * event.
 */
using System;

namespace MiraLor.Controls.SurveyDuringUsage
{
    public interface ISurveyDuringUsageSettingsProvider : IDisposable
    {
        event EventHandler SurveyAlreadyTakenChanged;

        int ProductLaunches { get; set; }
        DateTime FirstLaunchDateUtc { get; set; }
        DateTime LastCloseClickDateUtc { get; set; }
        bool SurveyAlreadyTaken { get; set; }
        uint SurveyVersion { get; set; }
        int CloseClickCount { get; set; }
    }
}
