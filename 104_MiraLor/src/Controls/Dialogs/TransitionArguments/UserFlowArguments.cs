/*
 * Hands the analytics flow data and the click-source label to the next wizard step, so it reports
 * under the same flow as its caller.
 */
using MiraLor.Controls.Dialogs.DialogStepTransitions;
using MiraLor.Utils.Analytics;

namespace MiraLor.Controls.Dialogs.TransitionArguments
{
    public class UserFlowArguments : ITransitionArguments
    {
        public UserFlowArguments(GA4UserFlowData userFlowData, string clickedBy)
        {
            UserFlowData = userFlowData;
            ClickedBy = clickedBy;
        }

        public GA4UserFlowData UserFlowData { get; }

        public string ClickedBy { get; }
    }
}
