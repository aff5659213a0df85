/*
 * Converts a trial length in milliseconds to whole days, dropping any remainder: 129,600,000 ms
 * (1.5 days) gives 1.
 */
using System;

namespace MiraLor.Controls.Dialogs.Trial
{
    internal class TrialDurationConvertor
    {
        public int MillisecondsToDays(uint trialDurationMs)
        {
            var durationTimeSpan = TimeSpan.FromMilliseconds(trialDurationMs);
            return durationTimeSpan.Days;
        }
    }
}
