/*
 * Tip-of-the-day state: the current tip number and the last display time.
 */
using System;

namespace MiraLor.Settings
{
    public interface IOldTipOfTheDayDialogSettings
    {
        int TipNumber { get; set; }
        DateTime LastTimeDisplayed { get; set; }
    }
}
