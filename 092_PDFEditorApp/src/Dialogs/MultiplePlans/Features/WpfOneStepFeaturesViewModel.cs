/*
 * Concrete WPF plan-table step whose fallback offer opens the fallback plan dialog. Both the base
 * Continue, when the app is still free after the upgrade, and an explicit wizard close reach this
 * override. The dialog task is handed to Forget with the logger rather than awaited.
 */
using QuareFen.Core.Contracts.Interfaces;
using MiraLor.Controls.Dialogs;
using MiraLor.Controls.Dialogs.GoPremium.Features;
using MiraLor.Controls.Dialogs.Trial.TrialAvailability;
using MiraLor.BrivoVia.Upgrade;
using MiraLor.Utils.Analytics;

namespace PDFEditorApp.Dialogs.MultiplePlans.Features
{
    internal class WpfOneStepFeaturesViewModel : WpfOneStepFeaturesViewModelBase
    {
        public WpfOneStepFeaturesViewModel(
            IStepTransition stepTransition,
            IGeneralPremiumFeatures generalPremiumFeatures,
            PdfExtraPlanInfo ultimate,
            PdfExtraPlanInfo premium,
            IPdfExtraUpgrader upgrader,
            ITrialAvailability trialAvailability,
            IGA4Analytics ga4analytics,
            ILogger logger,
            string clickedBy,
            GA4UserFlowData userFlowData,
            string discountCode)
            : base(stepTransition, generalPremiumFeatures, ultimate, premium, upgrader, trialAvailability, ga4analytics, logger, clickedBy, userFlowData, discountCode)
        {
        }

        protected override void ShowFallBackOffer()
        {
            // A new dialog service instance is created for each call, and the returned task is not
            // awaited.
            new PdfEditorDialogService().ShowFallbackPlan(clickedBy, userFlowData).Forget(logger);
        }
    }
}
