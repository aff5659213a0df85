/*
 * Bundles the assistant configuration, analytics user-flow data and a click-source string into one
 * immutable object. Because it implements both the dialog-parameter and the transition-argument
 * interfaces, one instance can open a dialog and also be passed between its steps.
 */
using QuareFen.Framework.Wpf.DialogService;
using MiraLor.Controls.Dialogs.DialogStepTransitions;
using MiraLor.Utils.Analytics;
using OfficeSuite.TagManager.AIAssistant;

namespace MiraLor.DialogServices.Parameters
{
    public class AITokensDialogParameters : IDialogParameters, ITransitionArguments
    {
        public AITokensDialogParameters(AIAssistantConfiguration aiAssistantConfiguration,
            GA4UserFlowData userFlowData,
            string clickedBy)
        {
            AiAssistantConfiguration = aiAssistantConfiguration;
            UserFlowData = userFlowData;
            ClickedBy = clickedBy;
        }

        public AIAssistantConfiguration AiAssistantConfiguration { get; }
        public GA4UserFlowData UserFlowData { get; }
        public string ClickedBy { get; }
    }
}
