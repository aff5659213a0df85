/*
 * Four-column design that keeps the base commands and plans and adds one row,
 * AllFeaturesForFreeFeature, to the top of the premium, ultimate and one-off column lists. The
 * free column is not overridden. Each override builds a one-element array and concatenates the
 * base list after it, so the base rows keep their order below the new first row.
 */
#nullable enable
using System.Collections.Generic;
using System.Linq;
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
    class WpfOneStepPlansViewModelFourColumns : WpfOneStepPlansViewModelBase
    {
        public WpfOneStepPlansViewModelFourColumns(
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
        /// Example: 1 prepended row plus the base's 4 gives 5 rows, with AllFeaturesForFreeFeature
        /// first. Concat is lazy, so the base getter's rows are built only when the result is
        /// enumerated.
        /// </summary>
        public override IEnumerable<PdfExtraFeatureViewModel> PremiumFeatures => 
            new[] { new PdfExtraFeatureViewModel("AllFeaturesForFreeFeature") }
                .Concat(base.PremiumFeatures);

        /// <summary>
        /// 1 plus the base's 6 gives 7 rows. The base's tooltip details stay on the rows they came
        /// with.
        /// </summary>
        public override IEnumerable<PdfExtraFeatureViewModel> UltimateFeatures =>
            new[] { new PdfExtraFeatureViewModel("AllFeaturesForFreeFeature") }
                .Concat(base.UltimateFeatures);

        /// <summary>
        /// 1 plus the base's 4 gives 5, ending with PdfExtraMultiplePlansFeature8 as in the base.
        /// </summary>
        public override IEnumerable<PdfExtraFeatureViewModel> OneOffFeatures =>
            new[] { new PdfExtraFeatureViewModel("AllFeaturesForFreeFeature") }
                .Concat(base.OneOffFeatures);
    }
}
