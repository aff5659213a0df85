/*
 * Carries a last-display time and a display count as settable properties. The parameterless
 * constructor leaves them at DateTime.MinValue and 0.
 */
using System;

namespace MiraLor.Settings
{
    public class TrialExpiredDialogData
    {
        public TrialExpiredDialogData()
        {
            
        }
        public TrialExpiredDialogData(DateTime lastDisplay, int displayCount)
        {
            LastDisplay = lastDisplay;
            DisplayCount = displayCount;
        }
        public DateTime LastDisplay { get; set; }
        public int DisplayCount { get; set; }
    }
}
