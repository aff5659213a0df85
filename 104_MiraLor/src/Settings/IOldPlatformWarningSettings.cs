/*
 * Platform warning state: a skip flag, a display count and the last display time.
 */
using System;

namespace MiraLor.Settings
{
    public interface IOldPlatformWarningSettings
    {
        bool SkipWarning { get; set; }
        int DisplayCount { get; set; }
        DateTime LastDisplay { get; set; }
    }
}
