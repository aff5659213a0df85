/*
 * Defines two feature-comparison dialog view models that add a one-off plan to the shared base
 * flow. WpfOneStepFeaturesViewModelWithOneOff keeps the one-off plan and a command that selects
 * it. It also supplies the ordered feature rows through GetFeatures.
 * WpfOneStepFeaturesViewModelNewDesign reuses all of that and only changes what happens when the
 * base calls ShowFallBackOffer. Plan selection goes into the inherited SelectedPlan, so the
 * one-off choice shares that state with the base's ultimate and premium handling.
 */
#nullable enable
using System.Collections.Generic;
using MiraLor.Controls.Dialogs;
using MiraLor.Controls.Dialogs.GoPremium.Features;
using MiraLor.Controls.Dialogs.Trial.TrialAvailability;
using MiraLor.BrivoVia.Upgrade;
using MiraLor.Utils.Analytics;
using QuareFen.Core.Contracts.Interfaces;
using PDFEditorApp.Dialogs.MultiplePlans.Features;

namespace PDFEditorApp.Dialogs.MultiplePlans.AbTestDesigns
{
    /// <summary>
    /// Inherits the one-off plan, its select command and the seven feature rows unchanged, and
    /// replaces only the fallback offer.
    /// </summary>
    class WpfOneStepFeaturesViewModelNewDesign : WpfOneStepFeaturesViewModelWithOneOff
    {
        public WpfOneStepFeaturesViewModelNewDesign(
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
        /// Opens the fallback plan dialog, passing on the same clickedBy and userFlowData this view
        /// model was built with, so that dialog keeps the same analytics context.
        /// </summary>
        protected override void ShowFallBackOffer()
        {
            // The method is void and cannot await, so the returned task goes to Forget with the
            // logger and the method returns before the dialog flow ends.
            new PdfEditorDialogService().ShowFallbackPlan(clickedBy: clickedBy, userFlowData: userFlowData).Forget(logger);
        }
    }


    /// <summary>
    /// Concrete view model that adds a third, one-off plan beside the inherited ultimate and
    /// premium plans, and defines the feature rows shown for comparison.
    /// </summary>
    class WpfOneStepFeaturesViewModelWithOneOff : WpfOneStepFeaturesViewModelBase
    {
        public WpfOneStepFeaturesViewModelWithOneOff(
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
                  discountCode)
        {
            // The base constructor takes no one-off plan, so it is kept here. SelectOneOffCommand
            // reads it later.
            OneOff = oneOff;

            // This command only changes SelectedPlan and does not go on to the next step.
            // ContinueToOneOffCommand in WpfOneStepPlansViewModelBase both selects and continues.
            SelectOneOffCommand = new Prism.Commands.DelegateCommand(
                () =>
                {
                    SelectedPlan = OneOff;
                });
        }

        public IPdfExtraPlanInfo OneOff { get; }

        public System.Windows.Input.ICommand SelectOneOffCommand { get; }

        /// <summary>
        /// Iterator: nothing is built until the caller enumerates, and each enumeration creates
        /// fresh row objects. Rows come out in yield order, seven in all.
        /// </summary>
        protected override IEnumerable<FeatureViewModel> GetFeatures()
        {
            // The only row created with infoIconTooltipCollapsed set to true. The other six pass
            // false.
            yield return new PdfExtraFeatureViewModel(
                "ReadAndCommentFeature",
                infoIconTooltipCollapsed: true,
                infoIconTooltipMoreState: true,
                infoIconTooltipLabels: new[]
                {
                    "ReadAndAnnotateFeatureInfo1",
                    "ReadAndAnnotateFeatureInfo2",
                    "ReadAndAnnotateFeatureInfo3",
                    "ReadAndAnnotateFeatureInfo4",
                });

            yield return new PdfExtraFeatureViewModel(
                "EditAndCreateFeature",
                infoIconTooltipCollapsed: false,
                infoIconTooltipMoreState: true,
                infoIconTooltipLabels: new[]
                {
                    "EditAndCreateFeatureInfo1",
                    "EditAndCreateFeatureInfo2",
                    "EditAndCreateFeatureInfo3",
                    "EditAndCreateFeatureInfo4",
                });

            yield return new PdfExtraFeatureViewModel(
                "CombineAndOrganizeFeature2",
                infoIconTooltipCollapsed: false,
                infoIconTooltipMoreState: true,
                infoIconTooltipLabels: new[]
                {
                    "CombineAndOrganizeFeatureInfo1",
                    "CombineAndOrganizeFeatureInfo2",
                });

            yield return new PdfExtraFeatureViewModel(
                "SignCompressProtectFeature",
                infoIconTooltipCollapsed: false,
                infoIconTooltipMoreState: true,
                infoIconTooltipLabels: new[]
                {
                    "ConvertCompressProtectFeatureInfo2",
                    "QuickSignFeatureInfo",
                    "ConvertCompressProtectFeatureInfo4",
                    "EncryptAndProtectFeatureInfo",
                });

            // From this row on, infoIconTooltipMoreState is false. The four rows above pass true.
            yield return new PdfExtraFeatureViewModel(
                "ConvertPdfFeature2",
                infoIconTooltipCollapsed: false,
                infoIconTooltipMoreState: false,
                infoIconTooltipLabels: new[]
                {
                    "ConvertPdfToFormatsFeatureInfo",
                    "ConvertPdfFromOfficeFeatureInfo",
                    "ConvertImagesToPdfFeatureInfo",
                    "RecognizeTextFeatureInfo",
                });

            // Passes null instead of a label array, so this row has no tooltip entries.
            yield return new PdfExtraFeatureViewModel(
                "MobileAndroidIosVersionFeature",
                infoIconTooltipCollapsed: false,
                infoIconTooltipMoreState: false,
                infoIconTooltipLabels: null);

            // Gives no tooltip labels and instead sets separate text labels for the standard,
            // premium and ultimate columns.
            yield return new PdfExtraFeatureViewModel(
                "TelreZoCloudFeature",
                infoIconTooltipCollapsed: false,
                infoIconTooltipMoreState: false,
                standardFeatureTextLabel: "TelreZoBackupFeatureFreeLabel",
                standardPremiumFeatureTextLabel: "TelreZoBackupFeaturePremiumLabel",
                standardUltimateFeatureTextLabel: "TelreZoBackupFeatureUltimateLabel"
            );
        }
    }
}
