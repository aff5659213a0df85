/*
 * Payment dialog view model for the mandatory sign-in purchase flow. It forwards every dependency
 * to the base dialog view model, passing null as the final base argument. It overrides step
 * creation so the wizard can build just two steps: a checkout step that asks the user to sign in
 * after paying, and an active-subscription step. The injected dialog service must be a
 * PdfEditorDialogService, because the checkout step is built with that concrete type.
 */
using MiraLor.Account;
using MiraLor.Cloud;
using MiraLor.Controls.Dialogs;
using MiraLor.Controls.Dialogs.Payment;
using MiraLor.Controls.Dialogs.Payment.ActiveSubscription;
using MiraLor.Controls.Loading;
using MiraLor.DialogServices;
using MiraLor.BrivoVia;
using MiraLor.BrivoVia.Upgrade;
using MiraLor.TagManager.Providers.AppLinks;
using MiraLor.TagManager.Providers.PurchaseNotification;
using MiraLor.Utils.Analytics;
using MiraLor.WebServices;
using OfficeSuite.Settings;
using PDFEditorApp.Dialogs;
using PDFEditorApp.Dialogs.Success;
using System;
using WinbackState = MiraLor.Controls.Dialogs.WinBack.WinbackState;

namespace PDFEditorApp.GoPremium
{
    class StripeMandatorySignInPaymentDialogViewModel : StripePaymentDialogViewModel
    {
        public StripeMandatorySignInPaymentDialogViewModel(
            string userAlias,
            IManageAccount manageAccount,
            IDialogsService dialogService,
            IGA4Analytics ga4Analytics,
            CartParams cartParams,
            GA4UserFlowData userFlowData,
            bool isUserLoggedIn,
            ISharedSettingsRepository settingsRepository,
            IAbandonedPurchaseConfigProvider abandonedPurchaseConfigProvider,
            ICheckoutService checkoutService,
            string abTestGroup,
            ICartLinksConfigProvider cartLinksConfigProvider,
            QuareFen.BrivoVia.IBrivoViaService brivoViaService,
            IWebUrlBuilder webUrlBuilder)
            : base(userAlias, manageAccount, dialogService, ga4Analytics,
                cartParams, userFlowData, isUserLoggedIn, settingsRepository, abandonedPurchaseConfigProvider, checkoutService, abTestGroup, cartLinksConfigProvider, brivoViaService, webUrlBuilder, null)
        {
        }

        /// <summary>
        /// Maps a step id to a newly created step view model. Any id other than "Checkout" or
        /// "ActiveSubscription" throws ArgumentException, so the result is never null when the
        /// method returns.
        /// </summary>
        protected override IWizardStep CreateStepViewModel(string stepId)
        {
            IWizardStep result = null;

            switch (stepId)
            {
                case "Checkout":
                    // A fresh animation provider is created each time a checkout step is built,
                    // and the URI it returns is handed to the checkout view model.
                    var loadingLogoAnimationProvider = new LoadingLogoAnimationProvider();
                    Uri loadingAnimation = loadingLogoAnimationProvider.Get();
                    // This dialog acts as the step transition, and null is passed as the default
                    // back-navigation step. The explicit cast throws InvalidCastException if the
                    // dialog service is any other implementation.
                    result = new MandatorySignInPaymentCheckoutViewModel(this, null, ga4Analytics, cartParams, userFlowData, loadingAnimation, (PdfEditorDialogService) dialogService, checkoutService, cartLinksConfigProvider, brivoViaService, webUrlBuilder, abTestGroup);
                    break;

                case "ActiveSubscription":
                    // The active-subscription step also receives this dialog as its transition and
                    // null as its second argument.
                    result = new ActiveSubscriptionViewModel(this, null);
                    break;

                default:
                    throw new ArgumentException("Not supported Step");
            }

            return result;
        }
    }
}
