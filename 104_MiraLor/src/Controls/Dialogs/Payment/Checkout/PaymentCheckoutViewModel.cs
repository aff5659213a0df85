/*
 * Drives the checkout step of a payment wizard. On arrival it builds an in-app cart URL and the
 * redirect address that signals cart completion. If the caller gave no redirect details, it also
 * starts fetching plan info for the in-app product. When the cart redirects, the URL is parsed and
 * routed to the active-subscription step, an activation-key dialog or the success step, after
 * filling any missing redirect details from the fetched plan. Purchase finalization then runs in
 * the background, and a separate web cart URL is built when the base asks for a fallback.
 */
using QuareFen.Core;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Monetization.Purchases;
using QuareFen.BrivoVia;
using QuareFen.BrivoVia.DeviceIdentification;
using MiraLor.Cloud;
using MiraLor.Controls.Dialogs.MultiplePlans;
using MiraLor.Controls.Dialogs.Trial;
using MiraLor.DialogServices;
using MiraLor.DialogServices.Parameters;
using MiraLor.BrivoVia.Upgrade;
using MiraLor.TagManager.Providers.AppLinks;
using MiraLor.Utils.Analytics;
using MiraLor.WebServices;

namespace MiraLor.Controls.Dialogs.Payment.Checkout;

public class PaymentCheckoutViewModel : PaymentCheckoutViewModelBase
{
    private readonly CartParams cartParams;
    private readonly GA4UserFlowData userFlowData;
    private readonly ICheckoutService checkoutService;
    private readonly ICartLinksConfigProvider cartLinksConfigProvider;
    private readonly IBrivoViaService brivoViaService;
    private readonly IWebUrlBuilder webUrlBuilder;
    private readonly IActivateKeyDialogService dialogService;
    private readonly string abTestGroup;
    private readonly IDeviceIdService deviceIdService;

    /// <summary>
    /// Started in OnNavigatedTo only when CartRedirectParams is null, and awaited later in
    /// Redirected to derive those params from the first returned plan.
    /// </summary>
    private Task<PlansInfo>? inAppInfoTask;

    public PaymentCheckoutViewModel(IStepTransition stepTransition, string defaultNavigateBackStep, IGA4Analytics ga4Analytics, CartParams cartParams, GA4UserFlowData userFlowData, Uri? loadingAnimation, ICheckoutService checkoutService, ICartLinksConfigProvider cartLinksConfigProvider, IBrivoViaService brivoViaService, IWebUrlBuilder webUrlBuilder, IActivateKeyDialogService dialogService, string abTestGroup, ILogger logger, IDeviceIdService deviceIdService)
        : base(stepTransition, defaultNavigateBackStep, loadingAnimation: loadingAnimation, ga4Analytics: ga4Analytics, logger: logger)
    {
        this.cartParams = cartParams;
        this.userFlowData = userFlowData;
        this.checkoutService = checkoutService;
        this.cartLinksConfigProvider = cartLinksConfigProvider;
        this.brivoViaService = brivoViaService;
        this.webUrlBuilder = webUrlBuilder;
        this.dialogService = dialogService;
        this.abTestGroup = abTestGroup;
        this.deviceIdService = deviceIdService;
    }

    public override string Id => "Checkout";

    /// <summary>
    /// As an async void handler it cannot be awaited. Rethrown exceptions surface on the
    /// synchronization context rather than reaching the navigating caller.
    /// </summary>
    public override async void OnNavigatedTo(string navigateFrom)
    {
        try
        {
            if (cartParams.CartRedirectParams == null)
            {
                // Deliberately not awaited, so the plan fetch overlaps with URL building. A fetch
                // failure is only observed when Redirected awaits the task, where it is swallowed.
                inAppInfoTask = checkoutService.GetPlansInfo([cartParams.InApp], null, false);
            }
            await InitCartUrls();
        }
        catch (Exception)
        {
            // Set before rethrowing so the view can show the load-failed state even though the
            // exception escapes the handler.
            IsLoadFailed = true;
            throw;
        }
    }

    protected override async void Redirected(string url)
    {
        var completion = InAppCartCompletion.Parse(url);
        if (completion.IsActiveSubscription)
        {
            GoToState("ActiveSubscription");
        }
        else
        {
            var activationKey = completion.ActivationKey;
            // Redirect details were not supplied, so derive them from the first plan of the
            // fetched info. Any failure, including an empty plan list where First throws, leaves
            // CartRedirectParams null, and the fallbacks below then apply.
            if (cartParams.CartRedirectParams == null && inAppInfoTask != null)
            {
                try
                {
                    var plansInfo = await inAppInfoTask;
                    var plan = plansInfo.Plans.First().Value;

                    cartParams.CartRedirectParams = new CartRedirectParams(
                        plan.AdditionalInfo.PurchaseProduct,
                        plan.BillingPeriod,
                        plan.TrialPeriod,
                        plansInfo.Currency.Code,
                        plan.Price.Sell,
                        plan.AdditionalInfo.StorageInBytes,
                        plan.AdditionalInfo.DevicesMobile > 0);
                }
                catch
                {
                    // ignored
                }
            }

            // A returned key means the purchase still needs activation. The wizard is finished
            // first, and only then does the activation dialog open.
            if (!string.IsNullOrEmpty(activationKey))
            {
                Finish();

                var dialogParameters = new ActivateKeyDialogParameters("H&B plan purchase", activationKey);
                dialogService.ShowActivateWithKeyDialog(dialogParameters);
            }
            else
            {
                // Missing values fall back to defaults: trial end DateTime.MinValue, storage 0,
                // mobile support true and an empty product name.
                var args = new PaymentTransitionArguments(
                    completion.TrialEndDateUtc ?? DateTime.MinValue,
                    completion.Email,
                    cartParams.CartRedirectParams?.StorageSize ?? 0,
                    cartParams.CartRedirectParams?.SupportMobileDevices ?? true,
                    cartParams.CartRedirectParams?.PurchaseProduct ?? string.Empty);
                ShowSuccess(args);
            }

            // Fire-and-forget after the step change. Errors go to the logger instead of breaking
            // the redirect handling, and no path waits for finalization to complete.
            FinalizePurchase().Forget(logger);
        }
    }

    /// <summary>
    /// Virtual so a derived step can present success differently while keeping the same transition
    /// arguments.
    /// </summary>
    protected virtual void ShowSuccess(PaymentTransitionArguments paymentTransitionArguments) => GoToState("Success", parameter: paymentTransitionArguments);

    private async Task FinalizePurchase()
    {
        await brivoViaService.RefreshPurchase();

        // Reads CartRedirectParams as filled in by the redirect handler. When those params are
        // still null, a null billing period is passed to the helper.
        var hasRecurrence = BillingPeriodHelper.IsSubscription(cartParams.CartRedirectParams?.BillingPeriod);

        var evaluator = new GA4OfferTypeEvaluator();
        var offerType = evaluator.Evaluate(cartParams.IsTrialAvailable);

        // For add-on purchases, the offer type from the evaluator is replaced and only "add-on" is
        // reported.
        if (cartParams.IsAddOn)
        {
            offerType = "add-on";
        }

        ga4Analytics.TrackPurchaseSuccess(cartParams.Flow, cartParams.DiscountCode, cartParams.CartRedirectParams?.PurchaseProduct, cartParams.InApp, cartParams.CartRedirectParams?.BillingPeriod, cartParams.CartRedirectParams?.TrialPeriod, userFlowData, offerType, hasRecurrence, cartParams.IsTrialAvailable);
    }

    /// <summary>
    /// Mirrors InitCartUrls but takes links from the web cart config and builds with
    /// BuildWebCartUrl, which also receives the configured cart version.
    /// </summary>
    protected override async Task<string> GetWebCartFallbackUrl()
    {
        var cartLinksConfig = cartLinksConfigProvider.GetWebCartLinksConfig();
        // Only the exact flow string "upgrade_plan" selects the upgrade URL. Any other flow,
        // including null, uses the standard cart URL.
        var cartUrl = cartParams.Flow == "upgrade_plan"
            ? cartLinksConfig.CartUrlForPlanUpgrade
            : cartLinksConfig.CartUrl;

        string finalizeCartUrl;
        var user = brivoViaService.User;

        var quantity = cartParams.Quantity;
        var addOns = cartParams.AddOns;

        // Logged-in users get account and token passed to the builder. Otherwise the anonymous
        // overload is called with the same remaining arguments.
        if (user.IsLogged)
        {
            finalizeCartUrl = await webUrlBuilder.BuildWebCartUrl(user.Account, user.Token, cartUrl, cartParams.ClickedBy,
                cartParams.DiscountCode, deviceIdService.GetDeviceId(), abTestGroup, cartParams.InApp,
                cartParams.IsTrialAvailable, cartParams.Flow,
                subscriptionId: cartParams.SubscriptionId,
                screenName: userFlowData.ScreenName,
                cartVersion: cartLinksConfig.CartVersion, quantity: quantity, addOns: addOns, ignoreDiscounts: cartParams.IgnoresGlobalDiscounts, selectedAddOns: cartParams.SelectedAddOns);
        }
        else
        {
            finalizeCartUrl = await webUrlBuilder.BuildWebCartUrl(cartUrl, cartParams.ClickedBy, cartParams.DiscountCode, deviceIdService.GetDeviceId(),
                abTestGroup, cartParams.InApp,
                cartParams.IsTrialAvailable,
                cartParams.Flow,
                subscriptionId: cartParams.SubscriptionId,
                screenName: userFlowData.ScreenName,
                cartVersion: cartLinksConfig.CartVersion, quantity: quantity, addOns: addOns, ignoreDiscounts: cartParams.IgnoresGlobalDiscounts, selectedAddOns: cartParams.SelectedAddOns);
        }

        return finalizeCartUrl;
    }

    private async Task InitCartUrls()
    {
        var inAppCartLinksConfig = cartLinksConfigProvider.GetInAppCartLinksConfig();

        // Same flow check as the web fallback, but against the in-app links config.
        var cartUrl = cartParams.Flow == "upgrade_plan"
            ? inAppCartLinksConfig.CartUrlForPlanUpgrade
            : inAppCartLinksConfig.CartUrl;

        string finalizeCartUrl;
        var user = brivoViaService.User;

        var quantity = cartParams.Quantity;
        var addOns = cartParams.AddOns;

        if (user.IsLogged)
        {
            finalizeCartUrl = await webUrlBuilder.BuildCartUrl(user.Account, user.Token, cartUrl, cartParams.ClickedBy,
                cartParams.DiscountCode, deviceIdService.GetDeviceId(), abTestGroup, cartParams.InApp,
                cartParams.IsTrialAvailable, cartParams.Flow,
                subscriptionId: cartParams.SubscriptionId,
                screenName: userFlowData.ScreenName, quantity: quantity, addOns: addOns, ignoreDiscounts: cartParams.IgnoresGlobalDiscounts, selectedAddOns: cartParams.SelectedAddOns);
        }
        else
        {
            finalizeCartUrl = await webUrlBuilder.BuildCartUrl(cartUrl, cartParams.ClickedBy, cartParams.DiscountCode, deviceIdService.GetDeviceId(),
                abTestGroup, cartParams.InApp,
                cartParams.IsTrialAvailable,
                cartParams.Flow,
                subscriptionId: cartParams.SubscriptionId,
                screenName: userFlowData.ScreenName, quantity: quantity, addOns: addOns, ignoreDiscounts: cartParams.IgnoresGlobalDiscounts, selectedAddOns: cartParams.SelectedAddOns);
        }

        // The full URL is only logged when configuration allows it, since it may carry the account
        // and token added for logged-in users.
        if (AppConfiguration.LogCartUrl)
        {
            logger.LogInfo($"Cart URL: {finalizeCartUrl}");
        }

        // If the built URL is not absolute, or AddressFor returns null, RedirectAddress becomes
        // null.
        CartUrl = finalizeCartUrl;
        RedirectAddress = Uri.TryCreate(finalizeCartUrl, UriKind.Absolute, out var uri)
            ? InAppCartCompletion.AddressFor(uri, inAppCartLinksConfig.CartRedirect)?.AbsoluteUri
            : null;
    }
}
