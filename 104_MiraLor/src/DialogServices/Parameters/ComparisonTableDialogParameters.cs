using QuareFen.Framework.Wpf.DialogService;
using MiraLor.Utils.Analytics;

namespace MiraLor.DialogServices.Parameters
{
    /// <summary>
    /// Opens the plans comparison table: the analytics flow, what opened it, whether a trial is
    /// available and, where known, the trial's length in days.
    /// </summary>
    public class ComparisonTableDialogParameters : IDialogParameters
    {
        public ComparisonTableDialogParameters(GA4UserFlowData userFlowData, string userTrigger, bool isTrialAvailable, int trialPeriod = 0)
        {
            UserFlowData = userFlowData;
            UserTrigger = userTrigger;
            IsTrialAvailable = isTrialAvailable;
            TrialPeriod = trialPeriod;
        }

        public GA4UserFlowData UserFlowData { get; }

        public string UserTrigger { get; }

        public bool IsTrialAvailable { get; }

        public int TrialPeriod { get; }

        /// <summary>
        /// True when the trial's length was not handed in, so the dialog fetches it.
        /// </summary>
        public bool ShouldInitTrial => TrialPeriod <= 0;
    }
}
