/*
 * Abstract base for the plan-column dialog designs, holding the ultimate, premium and one-off
 * plans with one command per column. Each command goes through ContinueToPlan, which records the
 * choice in the inherited SelectedPlan and then starts Continue. The four properties FreeFeatures,
 * PremiumFeatures, OneOffFeatures and UltimateFeatures give the rows listed under each column.
 * Every read of them builds new arrays. All but the free list are virtual, so subclasses can
 * prepend rows and then append the base list.
 */
#nullable enable
using System.Collections.Generic;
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
    /// <summary>
    /// Abstract so that each design subclass decides the column contents while the commands and
    /// plan choice stay shared.
    /// </summary>
    abstract class WpfOneStepPlansViewModelBase : WpfOneStepFeaturesViewModelBase
    {
        public WpfOneStepPlansViewModelBase(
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
            // Stored here because the inherited base constructor receives only the ultimate and
            // premium plans.
            OneOff = oneOff;

            // The three commands differ only in the plan they pass. Each one selects a plan and
            // moves on in a single click.
            ContinueToOneOffCommand = new DelegateCommand(() =>
            {
                ContinueToPlan(OneOff);
            });

            ContinueToUltimateCommand = new DelegateCommand(() =>
            {
                ContinueToPlan(Ultimate);
            });

            ContinueToPremiumCommand = new DelegateCommand(() =>
            {
                ContinueToPlan(Premium);
            });
        }

        public IPdfExtraPlanInfo OneOff { get; }

        public System.Windows.Input.ICommand ContinueToUltimateCommand { get; }

        public System.Windows.Input.ICommand ContinueToPremiumCommand { get; }

        public System.Windows.Input.ICommand ContinueToOneOffCommand { get; }

        /// <summary>
        /// SelectedPlan is set first, so the chosen plan is already in place when Continue starts.
        /// </summary>
        private void ContinueToPlan(IPdfExtraPlanInfo plan)
        {
            SelectedPlan = plan;
            // Continue's task is not awaited. It is handed to Forget with the logger, so the
            // command returns at once.
            Continue().Forget(logger);
        }

        /// <summary>
        /// Not virtual, so every subclass shows these same three rows in the free column.
        /// </summary>
        public IEnumerable<PdfExtraFeatureViewModel> FreeFeatures
        {
            get
            {
                return new[]
                {
                    new PdfExtraFeatureViewModel("ReadFeature"),
                    new PdfExtraFeatureViewModel("CommentFeature"),
                    new PdfExtraFeatureViewModel("PdfExtraMultiplePlansFeature8"),
                };
            }
        }

        /// <summary>
        /// Four rows with no tooltip details. Subclasses that override this call
        /// base.PremiumFeatures to append these after their own.
        /// </summary>
        public virtual IEnumerable<PdfExtraFeatureViewModel> PremiumFeatures
        {
            get
            {
                return new[]
                {
                    new PdfExtraFeatureViewModel("EditAndCreateFeature"),
                    new PdfExtraFeatureViewModel("CombineAndOrganizeFeature"),
                    new PdfExtraFeatureViewModel("SignCompressProtectFeature"),
                    new PdfExtraFeatureViewModel("PdfExtraMultiplePlansFeature4"),
                };
            }
        }

        /// <summary>
        /// Matches PremiumFeatures except for the last row, which uses
        /// PdfExtraMultiplePlansFeature8, the same key as the last free row, instead of
        /// PdfExtraMultiplePlansFeature4.
        /// </summary>
        public virtual IEnumerable<PdfExtraFeatureViewModel> OneOffFeatures
        {
            get
            {
                return new[]
                {
                    new PdfExtraFeatureViewModel("EditAndCreateFeature"),
                    new PdfExtraFeatureViewModel("CombineAndOrganizeFeature"),
                    new PdfExtraFeatureViewModel("SignCompressProtectFeature"),
                    new PdfExtraFeatureViewModel("PdfExtraMultiplePlansFeature8"),
                };
            }
        }

        /// <summary>
        /// Six rows. The first four carry two flags and a tooltip-label array, and only the fourth
        /// passes false as its second flag. The last two rows pass only a key.
        /// </summary>
        public virtual IEnumerable<PdfExtraFeatureViewModel> UltimateFeatures
        {
            get
            {
                return new[]
                {
                    new PdfExtraFeatureViewModel("EditAndCreateFeature", false, true,
                        new[]
                        {
                            "EditAndCreateFeatureInfo1",
                            "EditAndCreateFeatureInfo2",
                            "EditAndCreateFeatureInfo3",
                            "EditAndCreateFeatureInfo4",
                        }),

                    new PdfExtraFeatureViewModel("CombineAndOrganizeFeature", false, true,
                        new[]
                        {
                            "CombineAndOrganizeFeatureInfo1",
                            "CombineAndOrganizeFeatureInfo2",
                        }),

                    new PdfExtraFeatureViewModel("SignCompressProtectFeature", false, true,
                        new[]
                        {
                            "ConvertCompressProtectFeatureInfo2",
                            "QuickSignFeatureInfo",
                            "ConvertCompressProtectFeatureInfo4",
                            "EncryptAndProtectFeatureInfo",
                        }),

                    new PdfExtraFeatureViewModel("ConvertAndOcrFeature", false, false,
                        new[]
                        {
                            "ConvertPdfToFormatsFeatureInfo",
                            "ConvertPdfFromOfficeFeatureInfo",
                            "ConvertImagesToPdfFeatureInfo",
                            "RecognizeTextFeatureInfo",
                        }),

                    new PdfExtraFeatureViewModel("PdfExtraUltimatePlansFeature1"),

                    new PdfExtraFeatureViewModel("MobileAndroidIosVersionFeature"),
                };
            }
        }
    }
}
