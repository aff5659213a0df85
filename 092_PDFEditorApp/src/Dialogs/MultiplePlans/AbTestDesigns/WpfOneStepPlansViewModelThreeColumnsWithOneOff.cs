/*
 * Three-column design that puts a ReadAndCommentFeature row at the top of the premium, ultimate
 * and one-off columns, ahead of the base rows. The free column is left as the base defines it.
 * Only the ultimate column's new row has tooltip details, so the other two columns show a plain
 * row.
 */
#nullable enable
using System.Collections.Generic;
using System.Linq;
using MiraLor.Controls.Dialogs;
using MiraLor.Controls.Dialogs.GoPremium.Features;
using MiraLor.Controls.Dialogs.Trial.TrialAvailability;
using MiraLor.Utils.Analytics;
using PDFEditorApp.Dialogs.MultiplePlans.Features;
using MiraLor.BrivoVia.Upgrade;
using QuareFen.Core.Contracts.Interfaces;

namespace PDFEditorApp.Dialogs.MultiplePlans.AbTestDesigns
{
    class WpfOneStepPlansViewModelThreeColumnsWithOneOff : WpfOneStepPlansViewModelBase
    {
        public WpfOneStepPlansViewModelThreeColumnsWithOneOff(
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
        /// Plain row with no tooltip. 1 plus the base's 4 gives 5 rows, so premium now lists the
        /// read-and-comment row first.
        /// </summary>
        public override IEnumerable<PdfExtraFeatureViewModel> PremiumFeatures => 
            new[] { new PdfExtraFeatureViewModel("ReadAndCommentFeature") }
                .Concat(base.PremiumFeatures);

        /// <summary>
        /// The prepended row uses the same key, flags and four tooltip labels as the first row of
        /// WpfOneStepFeaturesViewModelWithOneOff.GetFeatures. 1 plus the base's 6 gives 7 rows.
        /// </summary>
        public override IEnumerable<PdfExtraFeatureViewModel> UltimateFeatures =>
            new[]
            {
                new PdfExtraFeatureViewModel(
                    "ReadAndCommentFeature",
                    infoIconTooltipCollapsed: true,
                    infoIconTooltipMoreState: true,
                    infoIconTooltipLabels: new[]
                    {
                        "ReadAndAnnotateFeatureInfo1",
                        "ReadAndAnnotateFeatureInfo2",
                        "ReadAndAnnotateFeatureInfo3",
                        "ReadAndAnnotateFeatureInfo4",
                    })
            }
                .Concat(base.UltimateFeatures);

        /// <summary>
        /// Plain row as in PremiumFeatures. 1 plus the base's 4 gives 5 rows.
        /// </summary>
        public override IEnumerable<PdfExtraFeatureViewModel> OneOffFeatures =>
            new[] { new PdfExtraFeatureViewModel("ReadAndCommentFeature") }
                .Concat(base.OneOffFeatures);
    }
}
