using QuareFen.Framework.Wpf.DialogService;

namespace MiraLor.DialogServices.Parameters
{
    /// <summary>
    /// Opens the running automatic trial's dialog with the trial's length in days.
    /// </summary>
    public class AutoTrialActiveDialogParameters : IDialogParameters
    {
        public AutoTrialActiveDialogParameters(int trialDays)
        {
            TrialDays = trialDays;
        }

        public int TrialDays { get; }
    }
}
