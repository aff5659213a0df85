/*
 * Wizard view model behind the Store subscription-expired dialog. When the dialog opens, it awaits
 * InitializeAddOns from the base class and then starts at the SubscriptionExpired step.
 * CreateStepViewModel maps each step id to a new step view model and passes itself as the step
 * transition that steps call to move on. The TrialStarted and UwpPurchaseSucceeded ids match the
 * states UwpOneOffPlanViewModel moves to after a purchase.
 */
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Framework.Wpf.DialogService;
using MiraLor;
using MiraLor.Controls.Dialogs;
using MiraLor.Controls.Dialogs.GoPremium.Features;
using MiraLor.Controls.Dialogs.Login.AssociateSubscription;
using MiraLor.Controls.Dialogs.Login.Bag;
using MiraLor.Controls.Dialogs.Trial.TrialAvailability;
using MiraLor.Controls.Dialogs.TransitionArguments;
using MiraLor.DialogServices;
using MiraLor.BrivoVia;
using QuareFen.BrivoVia;
using MiraLor.OfficeSuiteUrl;
using MiraLor.TagManager.Providers;
using MiraLor.Utils.Analytics;
using MiraLor.WindowsStore;
using MiraLor.WindowsStore.GoPremiumUWP.GoPremiumUWPPrompt;
using MiraLor.WindowsStore.GoPremiumUWP.UwpPurchase;
using MiraLor.WindowsStore.GoPremiumUWP.UwpTrial;
using OfficeSuite.Localization;
using Windows.Services.Store;
using PDFEditorApp.Dialogs.MultiplePlans.AbTestDesigns;
using PDFEditorApp.Dialogs.MultiplePlans.Plans;
using PDFEditorApp.TagManager.Configurations;
using PDFEditorApp.WindowsStore.GoPremium;

namespace PDFEditorApp.WindowsStore.SubscriptionExpired
{
    public class UwpPdfExtraSubscriptionExpiredWizardViewModel : UwpPdfExtraGoPremiumWizardViewModelBase
    {
        /// <summary>
        /// A single default instance, created with the view model and exposed for binding.
        /// </summary>
        public PaywallDesignParameters DesignParameters { get; } = new PaywallDesignParameters();

        public UwpPdfExtraSubscriptionExpiredWizardViewModel(
            ILogger logger,
            ITrialAvailability trialAvailability,
            IGA4Analytics ga4Analytics,
            IBrivoViaService brivoViaService,
            IMicrosoftStore store,
            IUwpInAppsConfigProvider inAppsConfigProvider,
            UwpUpgrader upgrader,
            IGeneralPremiumFeatures premiumFeatures,
            ITagManagerBoolProvider tagManagerBoolProvider)
            : base(logger, trialAvailability, ga4Analytics, brivoViaService, store, inAppsConfigProvider, upgrader, premiumFeatures, tagManagerBoolProvider)
        {
        }

        /// <summary>
        /// The first step is created only after InitializeAddOns completes, and it receives
        /// Ultimate, Premium and OneOff as they stand at that point. Because this is async void,
        /// the caller does not wait for either step.
        /// </summary>
        public override async void OnDialogOpened(IDialogParameters parameters)
        {
            await InitializeAddOns();

            InitializeFirstStep("SubscriptionExpired");
        }

        protected override IWizardStep CreateStepViewModel(string stepId)
        {
            switch (stepId)
            {
                case "SubscriptionExpired":
                    return new UwpSubscriptionExpiredViewModel(
                        this,
                        premiumFeatures,
                        Ultimate,
                        Premium,
                        OneOff,
                        trialAvailability,
                        ga4Analytics,
                        logger,
                        upgrader,
                        tagManagerBoolProvider
                    );

                case "UwpPurchaseSucceeded":
                    // Both Store result steps get null as their second argument.
                    return new MicrosoftStorePurchaseSucceededViewModel(this, null);

                // Both failure ids are served by the same view model type.
                case "AssociateSubscriptionFailed":
                case "PurchaseAssociatedToAnotherUser":
                    // Resolved from the global service locator each time this step is created; the
                    // language code is read at that moment too.
                    var officeSuiteUrlBuilder = CommonServiceLocator.ServiceLocator.Current.GetInstance<IOfficeSuiteUrlBuilder>();
                    return new UwpPdfExtraAssociateSubscriptionFailedViewModel(
                        this,
                        null,
                        officeSuiteUrlBuilder,
                        logger,
                        FourLetterLanguageProvider.Instance.Code
                    );

                case "TrialStarted":
                    return new MicrosoftStoreTrialStartedViewModel(this, null);

                default:
                    // Any other id throws, so a transition to an unmapped step fails when the step
                    // is created.
                    throw new System.ArgumentException($"Not supported step");
            }
        }
    }
}
