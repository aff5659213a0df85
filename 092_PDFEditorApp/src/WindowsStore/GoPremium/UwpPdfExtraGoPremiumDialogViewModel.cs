/*
 * Drives the Microsoft Store go-premium wizard. On opening it reads the caller's parameters, loads
 * the three plans from the Store, and only then shows the first step. Steps are built on demand by
 * id, and the wizard itself is passed to each step as the step transition, so steps move the
 * wizard through GoToState. The click source and analytics flow data are kept in fields because
 * the features step receives them when it is created. That is why they must be set before
 * InitializeFirstStep runs.
 */
using MiraLor.Controls.Dialogs;
using MiraLor.Controls.Dialogs.GoPremium.Features;
using MiraLor.Controls.Dialogs.Trial.TrialAvailability;
using MiraLor.BrivoVia;
using QuareFen.BrivoVia;
using MiraLor.TagManager.Providers;
using MiraLor.Utils.Analytics;
using MiraLor.WindowsStore;
using MiraLor.WindowsStore.GoPremiumUWP;
using MiraLor.WindowsStore.GoPremiumUWP.GoPremiumUWPPrompt;
using MiraLor.WindowsStore.GoPremiumUWP.UwpPurchase;
using MiraLor.WindowsStore.GoPremiumUWP.UwpTrial;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Framework.Wpf.DialogService;
using OfficeSuite.Localization;
using PDFEditorApp.Dialogs.MultiplePlans.AbTestDesigns;
using PDFEditorApp.TagManager.Configurations;

namespace PDFEditorApp.WindowsStore.GoPremium
{
    public class UwpPdfExtraGoPremiumDialogViewModel : UwpPdfExtraGoPremiumWizardViewModelBase
    {
        private string clickedBy;
        private GA4UserFlowData userFlowData;

        public PaywallDesignParameters DesignParameters { get; } = new PaywallDesignParameters();

        public UwpPdfExtraGoPremiumDialogViewModel(ILogger logger, ITrialAvailability trialAvailability, IGA4Analytics ga4Analytics, IBrivoViaService brivoViaService, IMicrosoftStore store, IUwpInAppsConfigProvider inAppsConfigProvider, UwpUpgrader upgrader, IGeneralPremiumFeatures premiumFeatures, ITagManagerBoolProvider tagManagerBoolProvider)
            : base(logger, trialAvailability, ga4Analytics, brivoViaService, store, inAppsConfigProvider, upgrader, premiumFeatures, tagManagerBoolProvider)
        {
        }

        public async void OnWizardOpened(IDialogParameters dialogParameters)
        {
            // The dialog parameters must be MicrosoftStoreGoPremiumParameters, or the cast throws.
            // A plain base instance is converted so that a first step id always exists.
            var parameters = UwpPdfExtraGoPremiumParameters.FromBaseParameters((MicrosoftStoreGoPremiumParameters)dialogParameters);

            clickedBy = parameters.ClickedBy;
            userFlowData = parameters.UserFlowData;

            // We need to load Add-ons (Price per month) for Buy and Collect flow to work
            await InitializeAddOns();
            InitializeFirstStep(parameters.FirstStep);
        }

        protected override IWizardStep CreateStepViewModel(string stepId)
        {
            switch (stepId)
            {
                case "Features":
                    // Ultimate, Premium and OneOff hold whatever InitializeAddOns loaded, so a
                    // plan the Store did not return may be null here.
                    return new UwpFeaturesViewModel(this, premiumFeatures, Ultimate, Premium, OneOff, trialAvailability, ga4Analytics, logger, clickedBy, userFlowData, upgrader, "Go Premium.{0}", tagManagerBoolProvider);

                case "UwpPurchaseSucceeded":
                    return new MicrosoftStorePurchaseSucceededViewModel(this, null);

                // Both failure ids share one view model.
                case "AssociateSubscriptionFailed":
                case "PurchaseAssociatedToAnotherUser":
                    return new UwpPdfExtraAssociateSubscriptionFailedViewModel(this, null, MiraLor.CommonServiceLocator.OfficeSuiteBuilder, logger, FourLetterLanguageProvider.Instance.Code);

                case "TrialStarted":
                    return new MicrosoftStoreTrialStartedViewModel(this, null);

                // Any id outside these five throws ArgumentException.
                default:
                    throw new System.ArgumentException($"Not supported step");
            }
        }
    }
}
