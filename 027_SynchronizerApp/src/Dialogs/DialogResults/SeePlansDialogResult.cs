/*
 * Dialog result telling the caller whether to upgrade, what the click came from as a string, and
 * the GA4 user flow data carried back for analytics.
 */
using QuareFen.Framework.Wpf.DialogService;
using MiraLor.Utils.Analytics;

namespace SynchronizerApp.Dialogs.DialogResults
{
    public class SeePlansDialogResult : IDialogResult
    {
        public SeePlansDialogResult(bool shouldUpgrade, string clickedBy, GA4UserFlowData userFlowData)
        {
            ShouldUpgrade = shouldUpgrade;
            ClickedBy = clickedBy;
            UserFlowData = userFlowData;
        }

        public bool ShouldUpgrade { get; }

        public string ClickedBy { get; }

        public GA4UserFlowData  UserFlowData { get; }
    }
}
