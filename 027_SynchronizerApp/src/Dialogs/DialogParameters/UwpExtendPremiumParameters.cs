/*
 * Dialog parameters that forward only GA4 user flow data, used for analytics, to the dialog that
 * receives them.
 */
using QuareFen.Framework.Wpf.DialogService;
using MiraLor.Utils.Analytics;

namespace SynchronizerApp.Dialogs.DialogParameters
{
    public class UwpExtendPremiumParameters : IDialogParameters
    {
        public UwpExtendPremiumParameters(GA4UserFlowData userFlowData)
        {
            UserFlowData = userFlowData;
        }

        public GA4UserFlowData UserFlowData { get; }
    }
}
