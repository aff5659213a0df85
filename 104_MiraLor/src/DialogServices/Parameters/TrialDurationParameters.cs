using QuareFen.Framework.Wpf.DialogService;
using MiraLor.Utils.Analytics;

namespace MiraLor.DialogServices.Parameters
{
    /// <summary>
    /// The length of the card-free trial in days, with the flow and the trigger that started it.
    /// </summary>
    public class TrialDurationParameters : IDialogParameters
    {
        public TrialDurationParameters(int trialDays, GA4UserFlowData userFlowData, string userTrigger)
        {
            TrialDays = trialDays;
            UserFlowData = userFlowData;
            UserTrigger = userTrigger;
        }

        public int TrialDays { get; }

        public GA4UserFlowData UserFlowData { get; }

        public string UserTrigger { get; }
    }
}
