/*
 * Chooses which payment dialog view model the cart opens. If the current user is not logged in and
 * the application is in free mode, it builds a mandatory sign-in payment dialog from the user's
 * alias and the services held by the base class. Otherwise it defers to the base implementation.
 * The constructor only forwards its dependencies to the base.
 */
using System.Windows;
using MiraLor.Account;
using MiraLor.Cloud;
using MiraLor.Controls.Dialogs.Login.Bag;
using MiraLor.Controls.Dialogs.Payment;
using MiraLor.DialogServices;
using MiraLor.BrivoVia;
using QuareFen.BrivoVia;
using MiraLor.BrivoVia.Upgrade;
using MiraLor.TagManager.Providers.ABTests;
using MiraLor.TagManager.Providers.AppLinks;
using MiraLor.TagManager.Providers.PurchaseNotification;
using MiraLor.Utils.Analytics;
using MiraLor.WebServices;
using OfficeSuite.Settings;
using PDFEditorApp.Dialogs;

namespace PDFEditorApp.GoPremium
{
    public class PdfEditorCartUpgrade : CartUpgrade
    {
        public PdfEditorCartUpgrade(IGA4Analytics ga4Analytics,
            IBrivoViaService brivoViaService, IManageAccount manageAccount,
            IWebUrlBuilder webUrlBuilder, IABTestGroup groupProvider, PdfEditorDialogService dialogService, ISharedSettingsRepository settingsRepository,
            IAbandonedPurchaseConfigProvider abandonedPurchaseConfigProvider, ICartLinksConfigProvider cartLinksConfigProvider, ICheckoutService checkoutService)
            : base(ga4Analytics, brivoViaService, manageAccount,
                webUrlBuilder, groupProvider, dialogService, settingsRepository, cartLinksConfigProvider, abandonedPurchaseConfigProvider, checkoutService)
        {
        }

        protected override PaymentDialogViewModel CreatePaymentDialogViewModel(CartParams cartParams,
            WindowStartupLocation cartWindowStartupLocation, GA4UserFlowData userFlowData, string screenName = null)
        {
            User user = brivoViaService.User;

            // Both conditions must hold. A logged-in free user, or a logged-out user outside free
            // mode, gets the base dialog.
            if (!user.IsLogged && brivoViaService.ApplicationMode.IsFree)
            {
                // user.IsLogged is always false on this path, so the new view model is always told
                // the user is logged out.
                return new StripeMandatorySignInPaymentDialogViewModel(user.CurrentAlias, manageAccount, dialogService, ga4Analytics, cartParams, userFlowData, user.IsLogged, settingsRepository, abandonedPurchaseConfigProvider, checkoutService, abTestGroup, cartLinksConfigProvider, brivoViaService, webUrlBuilder);
            }

            return base.CreatePaymentDialogViewModel(cartParams, cartWindowStartupLocation, userFlowData, screenName);
        }
    }
}
