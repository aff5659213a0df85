/*
 * Checkout step for the mandatory sign-in purchase flow. After a successful payment it closes the
 * payment wizard, records that a mandatory login started after the purchase, and opens a success
 * dialog that requires signing in. Every dependency goes to the base checkout view model. The
 * dialog service is also kept as its concrete app type so the app-specific dialog can be called.
 */
using MiraLor.Cloud;
using MiraLor.Controls.Dialogs;
using MiraLor.Controls.Dialogs.Payment;
using MiraLor.Controls.Dialogs.Payment.Checkout;
using MiraLor.BrivoVia.Upgrade;
using MiraLor.TagManager.Providers.AppLinks;
using MiraLor.Utils.Analytics;
using MiraLor.WebServices;
using PDFEditorApp.Dialogs;
using System;

namespace PDFEditorApp.GoPremium
{
    public class MandatorySignInPaymentCheckoutViewModel : PaymentCheckoutViewModel
    {
        private readonly PdfEditorDialogService dialogService;

        public MandatorySignInPaymentCheckoutViewModel(
            IStepTransition stepTransition,
            string defaultNavigateBackStep,
            IGA4Analytics ga4Analytics,
            CartParams cartParams,
            GA4UserFlowData userFlowData,
            Uri loadingAnimation,
            PdfEditorDialogService dialogService,
            ICheckoutService checkoutService,
            ICartLinksConfigProvider cartLinksConfigProvider,
            QuareFen.BrivoVia.IBrivoViaService brivoViaService,
            IWebUrlBuilder webUrlBuilder,
            string abTestGroup)
            : base(stepTransition, defaultNavigateBackStep, ga4Analytics, cartParams,
                userFlowData, loadingAnimation, checkoutService, cartLinksConfigProvider, brivoViaService, webUrlBuilder, dialogService, abTestGroup)
        {
            this.dialogService = dialogService;
        }

        /// <summary>
        /// Replaces the base success handling. The same "AfterPurchase" source string goes both to
        /// analytics and to the dialog, so the two stay consistent.
        /// </summary>
        protected override void ShowSuccess(PaymentTransitionArguments paymentTransitionArguments)
        {
            // Finishing the transition first closes the wizard before the login dialog is shown.
            stepTransition.Finish();

            ga4Analytics.TrackMandatoryLoginStarted("AfterPurchase");

            dialogService.ShowSuccessWithMandatoryLogInDialog("AfterPurchase");
        }
    }
}
