using QuareFen.Framework.Wpf.DialogService;
using MiraLor.Utils.Analytics;

namespace MiraLor.DialogServices.Parameters
{
    /// <summary>
    /// The card-free trial's reminder: the days it has left (0 once it has ended), the flow and
    /// what showed the reminder.
    /// </summary>
    public class TrialWithoutCardReminderDialogParameters : IDialogParameters
    {
        public TrialWithoutCardReminderDialogParameters(GA4UserFlowData userFlowData, TriggeredBySource userTrigger, int trialDaysLeft = 0)
        {
            UserFlowData = userFlowData;
            UserTrigger = userTrigger;
            TrialDaysLeft = trialDaysLeft;
        }

        public GA4UserFlowData UserFlowData { get; }

        public TriggeredBySource UserTrigger { get; }

        public int TrialDaysLeft { get; }
    }
}
