using MiraLor.Controls.Dialogs.TipOfTheDay;
using QuareFen.Framework.Wpf.DialogService;

namespace MiraLor.DialogServices.Parameters
{
    /// <summary>
    /// Opens the tip-of-the-day dialog on one tip; TrialPeriod is the length in days of the trial
    /// the tip may offer (0 when none is available).
    /// </summary>
    public class TipOfTheDayDialogParameters : IDialogParameters
    {
        public TipOfTheDayDialogParameters(TipOfTheDayViewModel tipOfTheDay, int trialPeriod)
        {
            TipOfTheDay = tipOfTheDay;
            TrialPeriod = trialPeriod;
        }

        public TipOfTheDayViewModel TipOfTheDay { get; }

        public int TrialPeriod { get; }
    }
}
