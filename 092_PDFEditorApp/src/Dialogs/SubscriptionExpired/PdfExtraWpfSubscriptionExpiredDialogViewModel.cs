/*
 * Hosts the subscription-expired wizard. OnWizardOpened takes the yearly, ultimate personal and
 * one-off plans and a discount code from the dialog parameters, then starts the wizard at the
 * requested step. When the wizard asks for a step, CreateStepViewModel builds the features step
 * from those stored plans and the injected services. Parameters of any other type are ignored,
 * which leaves the plans null and starts no step.
 */
using System;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Framework.Wpf.DialogService;

using MiraLor.Controls.Dialogs;
using MiraLor.Controls.Dialogs.GoPremium.Features;
using MiraLor.Controls.Dialogs.Trial.TrialAvailability;
using MiraLor.BrivoVia.Upgrade;
using MiraLor.TagManager.Providers;
using MiraLor.Utils.Analytics;

using PDFEditorApp.Dialogs.MultiplePlans;
using PDFEditorApp.Dialogs.MultiplePlans.AbTestDesigns;
using PDFEditorApp.TagManager.Configurations;

namespace PDFEditorApp.Dialogs.SubscriptionExpired
{
    public class PdfExtraWpfSubscriptionExpiredDialogViewModel : WizardViewModel
    {
        /// <summary>
        /// Created with default values for each dialog view model; no code in this class changes
        /// it.
        /// </summary>
        public PaywallDesignParameters DesignParameters { get; } = new PaywallDesignParameters();
        
        private readonly IGeneralPremiumFeatures generalPremiumFeatures;
        private readonly IPdfExtraUpgrader pdfExtraUpgrader;
        private readonly ILogger logger;
        private readonly ITrialAvailability trialAvailability;
        private readonly IMultiYearPlansConfigProvider multiYearPlansConfigProvider;
        private readonly ITagManagerBoolProvider tagManagerBoolProvider;
        private readonly IGA4Analytics ga4Analytics;
        
        /// <summary>
        /// Filled only by OnWizardOpened, so they stay null until then.
        /// </summary>
        private PdfExtraPlanInfo yearly;
        private PdfExtraPlanInfo ultimatePersonal;
        private PdfExtraPlanInfo oneOff;
        private string discountCode;

        public PdfExtraWpfSubscriptionExpiredDialogViewModel(IGeneralPremiumFeatures generalPremiumFeatures,
            IPdfExtraUpgrader pdfExtraUpgrader,
            ILogger logger,
            ITrialAvailability trialAvailability,
            IMultiYearPlansConfigProvider multiYearPlansConfigProvider,
            ITagManagerBoolProvider tagManagerBoolProvider,
            IGA4Analytics ga4Analytics)
        {
            this.generalPremiumFeatures = generalPremiumFeatures;
            this.pdfExtraUpgrader = pdfExtraUpgrader;
            this.logger = logger;
            this.trialAvailability = trialAvailability;
            this.multiYearPlansConfigProvider = multiYearPlansConfigProvider;
            this.tagManagerBoolProvider = tagManagerBoolProvider;
            this.ga4Analytics = ga4Analytics;
        }

        public void OnWizardOpened(IDialogParameters parameters)
        {
            if (parameters is PdfExtraMultiplePlansDialogParameters pdfExtraMultiplePlansDialogParameters)
            {
                yearly = pdfExtraMultiplePlansDialogParameters.Yearly;
                ultimatePersonal = pdfExtraMultiplePlansDialogParameters.UltimatePersonal;
                discountCode = pdfExtraMultiplePlansDialogParameters.DiscountCode;
                oneOff = pdfExtraMultiplePlansDialogParameters.OneOff;
                // The plans and discount code are stored before the first step starts, because
                // CreateStepViewModel passes these fields to the step it builds.
                InitializeFirstStep(pdfExtraMultiplePlansDialogParameters.FirstStep);
            }
        }
        
        protected override IWizardStep CreateStepViewModel(string stepId)
        {
            // Only the "Features" id is supported; any other id throws ArgumentException. Each
            // call builds a new step view model, with this wizard as its step transition.
            return stepId switch
            {
                "Features" => new PdfExtraWpfSubscriptionExpiredViewModel(this, generalPremiumFeatures, ultimatePersonal, yearly, oneOff, pdfExtraUpgrader, trialAvailability, ga4Analytics, logger, discountCode, multiYearPlansConfigProvider, tagManagerBoolProvider),
                _ => throw new ArgumentException("Not supported Step"),
            };
        }
    }
}
