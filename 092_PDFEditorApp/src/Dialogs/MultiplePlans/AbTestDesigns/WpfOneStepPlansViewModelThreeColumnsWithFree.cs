/*
 * Three-column design that keeps all of the base plans, commands and feature lists, and only
 * replaces the fallback offer with a fallback plan dialog.
 */
#nullable enable
using MiraLor.Controls.Dialogs;
using MiraLor.Controls.Dialogs.GoPremium.Features;
using MiraLor.Controls.Dialogs.Trial.TrialAvailability;
using MiraLor.BrivoVia.Upgrade;
using MiraLor.Utils.Analytics;
using Prism.Commands;
using PDFEditorApp.Dialogs.MultiplePlans.Features;
using QuareFen.Core.Contracts.Interfaces;

namespace PDFEditorApp.Dialogs.MultiplePlans.AbTestDesigns
{
    class WpfOneStepPlansViewModelThreeColumnsWithFree : WpfOneStepPlansViewModelBase
    {
        public WpfOneStepPlansViewModelThreeColumnsWithFree(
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
            string discountCode,
            PdfExtraPlanInfo oneOff)
            : base(
                  stepTransition,
                  generalPremiumFeatures,
                  ultimate,
                  premium,
                  upgrader,
                  trialAvailability,
                  ga4analytics,
                logger,
                clickedBy,
                userFlowData,
                discountCode,
                oneOff)
        { 
        }

        /// <summary>
        /// Opens the fallback plan dialog with this view model's clickedBy and userFlowData, just
        /// as WpfOneStepFeaturesViewModelNewDesign does.
        /// </summary>
        protected override void ShowFallBackOffer()
        {
            // The task is not awaited. Forget receives it with the logger, so this void override
            // returns before the dialog flow ends.
            new PdfEditorDialogService().ShowFallbackPlan(clickedBy: clickedBy, userFlowData: userFlowData).Forget(logger);
        }
    }
}
