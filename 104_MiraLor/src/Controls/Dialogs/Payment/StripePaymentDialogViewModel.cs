/*
 * Shows the payment dialog and picks its first screen from configuration. Construction hands every
 * service except the cart-links provider to PaymentDialogViewModel and keeps that provider for
 * later. When the dialog opens, the base class handles the parameters first. Then the provider's
 * UseWebCart flag selects the key of the first step, and InitializeFirstStep receives that key.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.Web.WebView2.Core;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Framework.Wpf.DialogService;
using QuareFen.Localization.Resources;
using static MiraLor.ByteToKBExt;
using MiraLor.Controls.Dialogs.Payment.Checkout;
using MiraLor.Controls.Dialogs.Payment.Success;
using MiraLor.Controls.Dialogs.Payment.WebCheckout;
using MiraLor.Controls.Dialogs.PersonalPromo;
using MiraLor.DialogServices.Parameters;
using MiraLor.TagManager.Providers.ABTests;
using MiraLor.TagManager.Providers.AppLinks;
using MiraLor.Utils.Analytics;
using OfficeSuite.Settings;
using Prism.Commands;

namespace MiraLor.Controls.Dialogs.Payment
{
    public class StripePaymentDialogViewModel : PaymentDialogViewModel
    {
        /// <summary>
        /// Read only in OnDialogOpened, so the web-cart choice is made again on each open rather
        /// than fixed at construction.
        /// </summary>
        private readonly ICartLinksConfigProvider cartLinksConfigProvider;
        public StripePaymentDialogViewModel(QuareFen.BrivoVia.IUserProvider userProvider,
            IABTestGroup abTestGroup,
            ISharedSettingsRepository settingsRepository,
            TagManager.Providers.PurchaseNotification.IAbandonedPurchaseConfigProvider abandonedPurchaseConfigProvider,
            ICartLinksConfigProvider cartLinksConfigProvider,
            PaymentCheckoutVMFactory paymentCheckoutVMFactory,
            WebCheckoutVMFactory webCheckoutViewModelFactory,
            PaymentSuccessVMFactory paymentSuccessVMFactory,
            ILogger logger,
            FallbackPromo.IFallbackPromoAvailability fallbackPromoAvailability)
            : base(userProvider,
                  abTestGroup,
                  settingsRepository,
                  abandonedPurchaseConfigProvider,
                  paymentCheckoutVMFactory,
                  webCheckoutViewModelFactory,
                  paymentSuccessVMFactory,
                  logger,
                  fallbackPromoAvailability)
        {
            this.cartLinksConfigProvider = cartLinksConfigProvider;
        }

        public override void OnDialogOpened(QuareFen.Framework.Wpf.DialogService.IDialogParameters parameters)
        {
            base.OnDialogOpened(parameters);

            // Example: with UseWebCart true the key is "WebCheckout", otherwise "Checkout"; no
            // other key is ever passed to InitializeFirstStep.
            string screenKey = cartLinksConfigProvider.UseWebCart
                ? "WebCheckout"
                : "Checkout";

            InitializeFirstStep(screenKey);
        }
    }
}
