/*
 * Wizard view model for the multiple-plans dialog. It holds the services passed to its
 * constructor, receives the plans and flow values when the wizard opens, and builds a step view
 * model for each step id it supports. OnWizardOpened copies everything from
 * PdfExtraMultiplePlansDialogParameters into fields and then starts the first step.
 * CreateStepViewModel hands those fields and services to either MultiYearPlansViewModel or
 * WpfFeaturesViewModel.
 */
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Framework.Wpf.DialogService;
using MiraLor.Controls.Dialogs;
using MiraLor.Controls.Dialogs.GoPremium.Features;
using MiraLor.Controls.Dialogs.Trial.TrialAvailability;
using MiraLor.BrivoVia.Upgrade;
using MiraLor.TagManager.Providers;
using MiraLor.Utils.Analytics;
using MiraLor.WebServices;
using PDFEditorApp.Dialogs.MultiplePlans.AbTestDesigns;
using PDFEditorApp.Dialogs.MultiplePlans.Plans;
using PDFEditorApp.TagManager.Configurations;

namespace PDFEditorApp.Dialogs.MultiplePlans
{
    public class PdfExtraMultiplePlansDialogViewModel : WizardViewModel
    {
        private readonly IGeneralPremiumFeatures generalPremiumFeatures;
        private readonly IPdfExtraUpgrader pdfExtraUpgrader;
        private readonly ILogger logger;
        private readonly IGA4Analytics ga4Analytics;
        private readonly ITrialAvailability trialAvailability;
        private readonly ITagManagerBoolProvider tagManagerBoolProvider;
        private readonly IMultiYearPlansConfigProvider multiYearPlansConfigProvider;

        /// <summary>
        /// These fields stay null until OnWizardOpened receives the expected parameter type, and
        /// CreateStepViewModel passes them on exactly as they are.
        /// </summary>
        private PdfExtraPlanInfo yearly;
        private PdfExtraPlanInfo premiumTwoYears;
        private PdfExtraPlanInfo premiumThreeYears;
        private PdfExtraPlanInfo oneOff;
        private PdfExtraPlanInfo ultimatePersonal;
        
        private string clickedBy;
        private string discountCode;
        private GA4UserFlowData userFlowData;

        /// <summary>
        /// Each view model owns its own design parameters object, which is created with the
        /// instance and never replaced.
        /// </summary>
        public PaywallDesignParameters DesignParameters { get; } = new PaywallDesignParameters();

        public PdfExtraMultiplePlansDialogViewModel(IGeneralPremiumFeatures generalPremiumFeatures, 
            IPdfExtraUpgrader pdfExtraUpgrader, 
            ILogger logger, 
            IGA4Analytics ga4Analytics,
            ITrialAvailability trialAvailability,
            ITagManagerBoolProvider tagManagerBoolProvider,
            IMultiYearPlansConfigProvider multiYearPlansConfigProvider)
        {
            this.generalPremiumFeatures = generalPremiumFeatures;
            this.pdfExtraUpgrader = pdfExtraUpgrader;
            this.logger = logger;
            this.ga4Analytics = ga4Analytics;
            this.trialAvailability = trialAvailability;
            this.tagManagerBoolProvider = tagManagerBoolProvider;
            this.multiYearPlansConfigProvider = multiYearPlansConfigProvider;
        }
        
        public void OnWizardOpened(IDialogParameters parameters)
        {
            // Any other parameter type is ignored: no fields are set and no first step is
            // initialised.
            if (parameters is PdfExtraMultiplePlansDialogParameters extraParameters)
            {
                yearly = extraParameters.Yearly;
                premiumTwoYears = extraParameters.PremiumTwoYears;
                premiumThreeYears = extraParameters.PremiumThreeYears;
                oneOff = extraParameters.OneOff;
                ultimatePersonal = extraParameters.UltimatePersonal;
                clickedBy = extraParameters.ClickedBy;
                discountCode = extraParameters.DiscountCode;
                userFlowData = extraParameters.UserFlowData;
                // Called last, after every field is assigned, so a step built for the chosen id
                // receives the plans and flow values.
                InitializeFirstStep(extraParameters.FirstStep);
            }
        }

        protected override IWizardStep CreateStepViewModel(string stepId)
        {
            switch (stepId)
            {
                // The multi-year step gets the yearly plan plus the two- and three-year premium
                // plans. Of the services, it receives only the upgrader.
                case MultiplePlansSteps.PremiumMultiYearPlans:
                    return new MultiYearPlansViewModel(this, yearly, premiumTwoYears, premiumThreeYears, pdfExtraUpgrader, 
                        userFlowData, discountCode, clickedBy);

                // The features step gets the ultimate personal, yearly and one-off plans along
                // with all seven injected services.
                case MultiplePlansSteps.Features:
                    return new WpfFeaturesViewModel(this, generalPremiumFeatures, ultimatePersonal, yearly, oneOff, pdfExtraUpgrader, 
                        trialAvailability, ga4Analytics, logger, clickedBy, userFlowData, discountCode, multiYearPlansConfigProvider, 
                        tagManagerBoolProvider);
                // Any other id, including MultiplePlansSteps.OneOffPlan, throws ArgumentException.
                default:
                    throw new System.ArgumentException("Not supported Step");
            }
        }
    }
}
