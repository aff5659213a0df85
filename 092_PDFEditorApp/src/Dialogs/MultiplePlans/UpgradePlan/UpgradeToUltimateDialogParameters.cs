/*
 * Carries the click source and the analytics flow into the upgrade-to-ultimate dialog, and works
 * out whether to show the feature-not-included text.
 */
using QuareFen.Framework.Wpf.DialogService;

using MiraLor.Utils.Analytics;

namespace PDFEditorApp.Dialogs.MultiplePlans.UpgradePlan
{
    class UpgradeToUltimateDialogParameters : IDialogParameters
    {
        public UpgradeToUltimateDialogParameters(string clickedBy, GA4UserFlowData userFlowData)
        {
            ClickedBy = clickedBy;
            UserFlowData = userFlowData;
        }
        
        public string ClickedBy { get; }
        
        public GA4UserFlowData UserFlowData { get; }

        /// <summary>
        /// True for any source other than the two premium-area values, including a null ClickedBy.
        /// </summary>
        public bool ShowFeatureNotIncludedText => ClickedBy != TriggeredBySource.PremiumArea.ToString() && ClickedBy != TriggeredBySource.PremiumAreaFromSplashScreen.ToString();
    }
}
