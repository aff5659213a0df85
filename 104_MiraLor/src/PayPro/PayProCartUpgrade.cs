/*
 * Opens the PayPro checkout in a modal payment dialog and then refreshes the user's purchase
 * state. Upgrade and Extend both go through UpgradeCore, which builds the checkout URL, creates a
 * PayProPaymentDialogViewModel with the injected services and a fresh tracking GUID, and shows the
 * dialog. After the dialog closes, UpgradeCore runs the optional close callback if checkout was
 * closed and then calls RefreshPurchase. The A/B test group is read once in the constructor and
 * reused for every cart. Exceptions are logged and sent to telemetry instead of reaching the
 * caller.
 */
using QuareFen.Logging;
using QuareFen.Telemetry;
using MiraLor.Account;
using MiraLor.Controls.Dialogs.Payment;
using MiraLor.DialogServices;
using MiraLor.BrivoVia;
using MiraLor.TagManager.Providers.ABTests;
using MiraLor.TagManager.Providers.PurchaseNotification;
using MiraLor.Utils.Analytics;
using OfficeSuite.Settings;
using OfficeSuite.Localization;
using System;
using System.Threading.Tasks;
using System.Windows;

namespace MiraLor.PayPro
{
    public class PayProCartUpgrade
    {
        private readonly IGA4Analytics ga4Analytics;
        private readonly BrivoVia.BrivoVia brivoVia;
        private readonly IManageAccount manageAccount;
        private readonly IPayProCartUrlBuilder cartUrlBuilder;
        private readonly IDialogsService dialogService;
        private readonly ISharedSettingsRepository settingsRepository;
        private readonly IAbandonedPurchaseConfigProvider abandonedPurchaseConfigProvider;
        /// <summary>
        /// Read once at construction, so later changes in the group provider do not affect carts
        /// opened by this instance.
        /// </summary>
        private readonly string abTestGroup;

        public PayProCartUpgrade(IGA4Analytics ga4Analytics, BrivoVia.BrivoVia brivoVia, IManageAccount manageAccount, IPayProCartUrlBuilder cartUrlBuilder, IABTestGroup groupProvider,
            IDialogsService dialogService, ISharedSettingsRepository settingsRepository, IAbandonedPurchaseConfigProvider abandonedPurchaseConfigProvider)
        {
            this.ga4Analytics = ga4Analytics;
            this.brivoVia = brivoVia;
            this.manageAccount = manageAccount;
            this.cartUrlBuilder = cartUrlBuilder;
            this.dialogService = dialogService;
            this.settingsRepository = settingsRepository;
            this.abandonedPurchaseConfigProvider = abandonedPurchaseConfigProvider;
            this.abTestGroup = groupProvider.ABTestGroup;
        }

        public async Task Upgrade(PayProCartParams cartParams, GA4UserFlowData userFlowData, Func<Task>? closeAction = null,
            string label = null, WindowStartupLocation cartWindowStartupLocation = WindowStartupLocation.CenterOwner)
        {
            await UpgradeCore(cartParams, userFlowData, label, closeAction, cartWindowStartupLocation);
        }

        public async Task Extend(PayProCartParams cartParams, GA4UserFlowData userFlowData)
        {
            // Extend passes no close callback and uses the fixed label "extend", and the window is
            // centered on its owner.
            await UpgradeCore(cartParams, userFlowData, "extend");
        }

        private async Task UpgradeCore(PayProCartParams cartParams, GA4UserFlowData userFlowData, string label, Func<Task>? closeAction = null, WindowStartupLocation cartWindowStartupLocation = WindowStartupLocation.CenterOwner)
        {
            try
            {
                // A new GUID is made for each cart attempt. It goes into the cart URL as the track
                // parameter and is also passed to the dialog, which sends it with the saved
                // payment.
                var guid = Guid.NewGuid();

                var checkoutUrl = AppConfiguration.PayProCheckoutUrl;

                // A configured full checkout URL is used as it is, which skips template
                // formatting, test mode and every extra parameter. A URL is built only when the
                // configured value is empty or whitespace.
                if (string.IsNullOrWhiteSpace(checkoutUrl))
                {
                    checkoutUrl = AppConfiguration.PayProCheckoutUrlTemplate;
                    // The template placeholders get, in order, the PayPro product id, the negation
                    // of trial availability, and the four-letter language code. For example,
                    // product 42 with a trial available gives {0}=42 and {1}=False.
                    checkoutUrl = string.Format(checkoutUrl, cartParams.PayProInAppId, !cartParams.IsTrialAvailable, FourLetterLanguageProvider.Instance.Code);

                    if (AppConfiguration.PayProTestMode)
                    {
                        var email = brivoVia.CurrentUser.IsLogged ? brivoVia.CurrentUser.Email : "test@payproglobal.com";
                        // The test-mode options are appended before the builder adds its
                        // parameters. The email is the signed-in user's email, or a fixed test
                        // email when nobody is signed in.
                        checkoutUrl = $"{checkoutUrl}&use-test-mode=true&secret-key={AppConfiguration.PayProTestSecretKey}&emailoverride={email}";
                    }

                    // Signed-in users get the overload that also requests an exchange code and
                    // adds account parameters. Guests get only the common parameters.
                    if (brivoVia.CurrentUser.IsLogged)
                    {
                        checkoutUrl = await cartUrlBuilder.BuildCartUrl(brivoVia.UserAccount, brivoVia.UserToken, checkoutUrl,
                            cartParams.ClickedBy, cartParams.DiscountCode, brivoVia.DeviceId, abTestGroup, cartParams.InApp,
                            cartParams.IsTrialAvailable, cartParams.Flow, guid.ToString(), default);
                    }
                    else
                    {
                        checkoutUrl = await cartUrlBuilder.BuildCartUrl(checkoutUrl, cartParams.ClickedBy, cartParams.DiscountCode,
                            brivoVia.DeviceId, abTestGroup, cartParams.InApp,
                            cartParams.IsTrialAvailable, cartParams.Flow, guid.ToString(), default);
                    }
                }

                var redirectAddress = AppConfiguration.PayProRedirectUrl;

                if (string.IsNullOrWhiteSpace(redirectAddress))
                {
                    // A null or blank redirect setting becomes an empty string before it reaches
                    // the view model.
                    redirectAddress = string.Empty;
                }

                // Only the part before the first '?' is logged, which keeps the query with device,
                // tracking and account values out of the log.
                Log.WriteRelease(nameof(PayProCartUpgrade), "Cart URL: {0}", checkoutUrl.Split('?')[0]);

                var paymentDialog = new PaymentDialog();

                var viewModel = new PayProPaymentDialogViewModel(checkoutUrl, redirectAddress, manageAccount, dialogService,
                    cartParams, userFlowData, ga4Analytics, brivoVia, guid, settingsRepository, abandonedPurchaseConfigProvider, abTestGroup, label);

                paymentDialog.DataContext = viewModel;

                paymentDialog.WindowStartupLocation = cartWindowStartupLocation;
                // ShowDialog blocks until the dialog closes, so the steps after it run only once
                // checkout has ended.
                paymentDialog.ShowDialog();

                // The callback runs only when the view model reports that checkout was closed and
                // a callback was supplied.
                if (viewModel.IsCheckoutClosed && closeAction != null)
                {
                    await closeAction();
                }

                // Purchase state is refreshed each time this point is reached, whether or not a
                // purchase was made.
                await brivoVia.RefreshPurchase();
            }
            catch (Exception ex)
            {
                // Failures from URL building, the dialog, the callback or the refresh are
                // swallowed here, so callers that await Upgrade or Extend see a task that
                // completed normally.
                Log.WriteError(nameof(PayProCartUpgrade), "Failed to upgrade with Cart: {0}", ex);
                MsTelemetry.Instance.SendException(ex);
            }
        }
    }
}
