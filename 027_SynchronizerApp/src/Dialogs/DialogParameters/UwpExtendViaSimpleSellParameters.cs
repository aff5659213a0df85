/*
 * Dialog parameters holding a monthly in-app string, a best-value flag and GA4 user flow data, all
 * fixed at construction and exposed through getter-only properties.
 */
using QuareFen.Framework.Wpf.DialogService;
using MiraLor.Utils.Analytics;

namespace SynchronizerApp.Dialogs.DialogParameters
{
    public class UwpExtendViaSimpleSellParameters : IDialogParameters
    {
        public UwpExtendViaSimpleSellParameters(string monthlyInApp, bool isBestValue, GA4UserFlowData userFlowData)
        {
            MonthlyInApp = monthlyInApp;
            IsBestValue = isBestValue;
            UserFlowData = userFlowData;
        }

        public string MonthlyInApp { get; }

        public bool IsBestValue { get; }

        public GA4UserFlowData UserFlowData { get; }
    }
}
