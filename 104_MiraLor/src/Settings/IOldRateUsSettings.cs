/*
 * Rate-us settings with change notification: launch count, last display time, and the last rated
 * and current survey versions.
 */
using System;
using System.ComponentModel;

namespace MiraLor.Settings
{
    public interface IOldRateUsSettings : INotifyPropertyChanged
    {
        int ProductLaunches { get; set; }
        DateTime LastDisplay { get; set; }
        int LastRatedSurveyVersion { get; set; }
        int CurrentSurveyVersion { get; set; }
    }
}
