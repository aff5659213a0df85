/*
 * Carries what a caller hands to the Go Premium wizard when it opens: the click source, the
 * analytics flow data, and optionally a starting step with its arguments. The wizard reads all
 * four in OnDialogOpened.
 */
using MiraLor.Controls.Dialogs.TransitionArguments;
using MiraLor.Utils.Analytics;
using QuareFen.Framework.Wpf.DialogService;

namespace MiraLor.WindowsStore.GoPremiumUWP
{
    public class MicrosoftStoreGoPremiumParameters : IDialogParameters
    {
        /// <summary>
        /// Short form for the usual case. An empty FirstStep and null UserFlowArgs make the wizard
        /// choose its own first step.
        /// </summary>
        public MicrosoftStoreGoPremiumParameters(string clickedBy, GA4UserFlowData userFlowData)
            : this(clickedBy, userFlowData, string.Empty, null)
        {
        }

        /// <summary>
        /// The wizard starts at FirstStep with UserFlowArgs only when the step is non-empty and the
        /// arguments are non-null.
        /// </summary>
        public MicrosoftStoreGoPremiumParameters(string clickedBy, GA4UserFlowData userFlowData, string firstStep, UserFlowArguments userFlowArgs)
        {
            ClickedBy = clickedBy;
            UserFlowData = userFlowData;
            FirstStep = firstStep;
            UserFlowArgs = userFlowArgs;
        }

        public string ClickedBy { get; }

        public GA4UserFlowData UserFlowData { get; }
        public string FirstStep { get; }
        public UserFlowArguments UserFlowArgs { get; }
    }
}
