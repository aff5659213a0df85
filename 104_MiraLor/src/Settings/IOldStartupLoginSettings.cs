/*
 * Startup login prompt state: display count and last display time.
 */
using System;

namespace MiraLor.Settings
{
    public interface IOldStartupLoginSettings
    {
        int DisplayCount { get; set; }
        DateTime LastDisplayed { get; set; }
    }
}
