/*
 * Builds browser URLs for cart, web cart, paywall and cloud drive pages. It collects device info,
 * the system region settings and, when an account and token are supplied, a web exchange code from
 * the BrivoVia service, then hands them to IOfficeSuiteUrlBuilder as parameter objects. Overloads
 * that take an account start loading device info and requesting the exchange code together, then
 * wait for both. Payment-page URLs treat a failed exchange code as null so the page can still
 * open, while drive URLs let that failure propagate. No state is kept between calls apart from the
 * injected services.
 */
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.BrivoVia;
using QuareFen.BrivoVia.Data;
using MiraLor.OfficeSuiteUrl;
using MiraLor.Utils;
using OfficeSuite.BrivoVia.Contracts;
using OfficeSuite.BrivoVia.Data;
using System.Threading;
using System.Threading.Tasks;
using WebParams = MiraLor.OfficeSuiteUrl.WebParams;

namespace MiraLor.Cloud;

public class WebUrlBuilder : IWebUrlBuilder
{
    /// <summary>
    /// Used both to get exchange codes and, for the drive browser URL, to look up file details.
    /// </summary>
    private readonly IBrivoVia brivoVia;
    private readonly IOfficeSuiteUrlBuilder builder;
    private readonly IDeviceInfoLoader deviceInfoLoader;
    /// <summary>
    /// Supplies the app's protocol URI, which web cart and paywall pages receive as
    /// BackToAppProtocolName.
    /// </summary>
    private readonly IReturnToApp backToAppProtocolService;
    private readonly ILogger logger;

    /// <summary>
    /// Stores the dependencies without null checks; a null service fails only when a method first
    /// uses it.
    /// </summary>
    public WebUrlBuilder(
        IBrivoVia brivoVia,
        IOfficeSuiteUrlBuilder builder,
        IDeviceInfoLoader deviceInfoLoader,
        IReturnToApp backToAppProtocolService,
        ILogger logger)
    {
        this.brivoVia = brivoVia;
        this.builder = builder;
        this.deviceInfoLoader = deviceInfoLoader;
        this.backToAppProtocolService = backToAppProtocolService;
        this.logger = logger;
    }

    /// <summary>
    /// The cart URL for a signed-in user: it carries the account and, when one can be obtained, an
    /// exchange code.
    /// </summary>
    public async Task<string> BuildCartUrl(
        string account,
        string token,
        string checkoutUrl,
        string clickedBy,
        string discountCode,
        string deviceId,
        string abTestGroup,
        string inApp,
        bool isTrialAvailable,
        string flow,
        string subscriptionId,
        string screenName,
        CancellationToken ct,
        int quantity = 1,
        IReadOnlyList<string>? addOns = null,
        bool ignoreGlobalDiscounts = false,
        IReadOnlyList<string>? selectedAddOns = null)
    {
        // Both tasks are started before any await, so the device info load and the network request
        // for the exchange code overlap.
        var deviceInfoTask = deviceInfoLoader.LoadAsync();
        var exchangeCodeTask = GetExchangeCodeForPaymentPage(account, token, ct);

        // Task.WhenAll rethrows if either task faults. The exchange code task faults only when
        // cancellation was requested, so in practice a device info failure or cancellation ends
        // the call here. After this point, reading .Result does not block.
        await Task.WhenAll(deviceInfoTask, exchangeCodeTask);

        // Region values are read synchronously after the awaits, so they reflect system settings
        // at the time the URL is built.
        GetRegionalParams(out string region, out string regionalFormat);

        // ExchangeCode may be null when the fetch failed, and null add-on lists become empty
        // arrays, so the builder never receives null lists.
        WebParams.CartUpgradeParams cartParams = new()
        {
            DeviceInfo = deviceInfoTask.Result,
            CheckoutUrl = checkoutUrl,
            TriggeredBy = clickedBy,
            DiscountCode = discountCode,
            DeviceId = deviceId,
            AbTestGroup = abTestGroup,
            InApp = inApp,
            IsTrialAvailable = isTrialAvailable,
            Flow = flow,
            SubscriptionId = subscriptionId,
            Region = region,
            RegionalFormat = regionalFormat,
            Account = account,
            ExchangeCode = exchangeCodeTask.Result,
            ScreenName = screenName,
            Quantity = quantity,
            AddOns = addOns ?? Array.Empty<string>(),
            SelectedAddOns = selectedAddOns ?? Array.Empty<string>(),
            IgnoreGlobalDiscounts = ignoreGlobalDiscounts
        };

        return builder.BuildCartUrl(cartParams);
    }

    /// <summary>
    /// The overload for a user who is not signed in: it awaits only device info and leaves Account
    /// and ExchangeCode unset in the parameters.
    /// </summary>
    public async Task<string> BuildCartUrl(
        string checkoutUrl,
        string clickedBy,
        string discountCode,
        string deviceId,
        string abTestGroup,
        string inApp,
        bool isTrialAvailable,
        string flow,
        string subscriptionId,
        string screenName,
        CancellationToken ct,
        int quantity = 1,
        IReadOnlyList<string>? addOns = null,
        bool ignoreGlobalDiscounts = false,
        IReadOnlyList<string>? selectedAddOns = null)
    {
        DeviceInfo2 deviceInfo = await deviceInfoLoader.LoadAsync();

        GetRegionalParams(out string region, out string regionalFormat);

        WebParams.CartUpgradeParams cartParams = new()
        {
            DeviceInfo = deviceInfo,
            CheckoutUrl = checkoutUrl,
            TriggeredBy = clickedBy,
            DiscountCode = discountCode,
            DeviceId = deviceId,
            AbTestGroup = abTestGroup,
            InApp = inApp,
            IsTrialAvailable = isTrialAvailable,
            Flow = flow,
            SubscriptionId = subscriptionId,
            Region = region,
            RegionalFormat = regionalFormat,
            ScreenName = screenName,
            Quantity = quantity,
            AddOns = addOns ?? Array.Empty<string>(),
            SelectedAddOns = selectedAddOns ?? Array.Empty<string>(),
            IgnoreGlobalDiscounts = ignoreGlobalDiscounts
        };

        return builder.BuildCartUrl(cartParams);
    }

    /// <summary>
    /// Same gathering as the signed-in cart overload, but it also passes the app's protocol URI and
    /// the cart version to the web cart builder.
    /// </summary>
    public async Task<string> BuildWebCartUrl(
        string account,
        string token,
        string checkoutUrl,
        string clickedBy,
        string discountCode,
        string deviceId,
        string abTestGroup,
        string inApp,
        bool isTrialAvailable,
        string flow,
        string subscriptionId,
        string screenName,
        string cartVersion,
        CancellationToken ct,
        int quantity = 1,
        IReadOnlyList<string>? addOns = null,
        bool ignoreGlobalDiscounts = false,
        IReadOnlyList<string>? selectedAddOns = null)
    {
        // Started together and awaited together, as in BuildCartUrl, so the network call and the
        // device info load overlap.
        var deviceInfoTask = deviceInfoLoader.LoadAsync();
        var exchangeCodeTask = GetExchangeCodeForPaymentPage(account, token, ct);

        await Task.WhenAll(deviceInfoTask, exchangeCodeTask);

        GetRegionalParams(out string region, out string regionalFormat);

        // Differs from the cart parameters by BackToAppProtocolName and CartVersion; a failed
        // exchange code again arrives as null.
        WebParams.WebCartUpgradeParams webCartParams = new()
        {
            DeviceInfo = deviceInfoTask.Result,
            CheckoutUrl = checkoutUrl,
            TriggeredBy = clickedBy,
            DiscountCode = discountCode,
            DeviceId = deviceId,
            AbTestGroup = abTestGroup,
            InApp = inApp,
            IsTrialAvailable = isTrialAvailable,
            Flow = flow,
            SubscriptionId = subscriptionId,
            Region = region,
            RegionalFormat = regionalFormat,
            Account = account,
            ScreenName = screenName,
            ExchangeCode = exchangeCodeTask.Result,
            BackToAppProtocolName = backToAppProtocolService.GetProtocolUri(),
            CartVersion = cartVersion,
            Quantity = quantity,
            AddOns = addOns ?? Array.Empty<string>(),
            SelectedAddOns = selectedAddOns ?? Array.Empty<string>(),
            IgnoreGlobalDiscounts = ignoreGlobalDiscounts
        };

        return builder.BuildWebCartUrl(webCartParams);
    }

    /// <summary>
    /// The web cart variant without an account: no exchange code is requested and Account stays
    /// unset.
    /// </summary>
    public async Task<string> BuildWebCartUrl(
        string checkoutUrl,
        string clickedBy,
        string discountCode,
        string deviceId,
        string abTestGroup,
        string inApp,
        bool isTrialAvailable,
        string flow,
        string subscriptionId,
        string screenName,
        string cartVersion,
        CancellationToken ct,
        int quantity = 1,
        IReadOnlyList<string>? addOns = null,
        bool ignoreGlobalDiscounts = false,
        IReadOnlyList<string>? selectedAddOns = null)
    {
        DeviceInfo2 deviceInfo = await deviceInfoLoader.LoadAsync();

        GetRegionalParams(out string region, out string regionalFormat);

        WebParams.WebCartUpgradeParams webCartParams = new()
        {
            DeviceInfo = deviceInfo,
            CheckoutUrl = checkoutUrl,
            TriggeredBy = clickedBy,
            DiscountCode = discountCode,
            DeviceId = deviceId,
            AbTestGroup = abTestGroup,
            InApp = inApp,
            IsTrialAvailable = isTrialAvailable,
            Flow = flow,
            SubscriptionId = subscriptionId,
            Region = region,
            RegionalFormat = regionalFormat,
            ScreenName = screenName,
            BackToAppProtocolName = backToAppProtocolService.GetProtocolUri(),
            CartVersion = cartVersion,
            Quantity = quantity,
            AddOns = addOns ?? Array.Empty<string>(),
            SelectedAddOns = selectedAddOns ?? Array.Empty<string>(),
            IgnoreGlobalDiscounts = ignoreGlobalDiscounts
        };

        return builder.BuildWebCartUrl(webCartParams);
    }

    /// <summary>
    /// The paywall URL for a user who is not signed in. Unlike the cart URLs it has no InApp,
    /// SubscriptionId, quantity or add-on values, and it adds the app language and MtmSetup.
    /// </summary>
    public async Task<string> BuildWebPaywallUrl(string paywallUrl, string clickedBy, string discountCode, string deviceId, string abTestGroup, bool isTrialAvailable,
        string flow, string appLanguage, string screenName, MtmSetup mtmSetup, CancellationToken ct)
    {
        DeviceInfo2 deviceInfo = await deviceInfoLoader.LoadAsync();

        GetRegionalParams(out string region, out string regionalFormat);

        WebParams.WebPaywallParams webPaywallParams = new()
        {
            DeviceInfo = deviceInfo,
            PaywallUrl = paywallUrl,
            TriggeredBy = clickedBy,
            DiscountCode = discountCode,
            DeviceId = deviceId,
            AbTestGroup = abTestGroup,
            IsTrialAvailable = isTrialAvailable,
            Flow = flow,
            Region = region,
            RegionalFormat = regionalFormat,
            AppLanguage = appLanguage,
            ScreenName = screenName,
            BackToAppProtocolName = backToAppProtocolService.GetProtocolUri(),
            MtmSetup = mtmSetup
        };

        return builder.BuildWebPaywallUrl(webPaywallParams);
    }

    /// <summary>
    /// The signed-in paywall variant: the exchange code is fetched alongside device info, and a
    /// failed fetch passes null, as the cart URLs do.
    /// </summary>
    public async Task<string> BuildWebPaywallUrl(string account, string token, string paywallUrl, string clickedBy, string discountCode, string deviceId, string abTestGroup, bool isTrialAvailable,
        string flow, string appLanguage, string screenName, MtmSetup mtmSetup, CancellationToken ct)
    {
        var deviceInfoTask = deviceInfoLoader.LoadAsync();
        var exchangeCodeTask = GetExchangeCodeForPaymentPage(account, token, ct);

        await Task.WhenAll(deviceInfoTask, exchangeCodeTask);

        GetRegionalParams(out string region, out string regionalFormat);

        WebParams.WebPaywallParams webPaywallParams = new()
        {
            DeviceInfo = deviceInfoTask.Result,
            PaywallUrl = paywallUrl,
            TriggeredBy = clickedBy,
            DiscountCode = discountCode,
            DeviceId = deviceId,
            AbTestGroup = abTestGroup,
            IsTrialAvailable = isTrialAvailable,
            Flow = flow,
            Region = region,
            RegionalFormat = regionalFormat,
            Account = account,
            ExchangeCode = exchangeCodeTask.Result,
            AppLanguage = appLanguage,
            ScreenName = screenName,
            BackToAppProtocolName = backToAppProtocolService.GetProtocolUri(),
            MtmSetup = mtmSetup
        };

        return builder.BuildWebPaywallUrl(webPaywallParams);
    }

    /// <summary>
    /// Both values come from static SystemSettings calls, so every URL built here reflects the
    /// current system region rather than a value cached in this class.
    /// </summary>
    private void GetRegionalParams(out string region, out string regionalFormat)
    {
        region = SystemSettings.GetRegion();
        regionalFormat = SystemSettings.GetRegionalFormat();
    }

    /// <summary>
    /// Uses GetExchangeCodeForWeb directly, so a failure to get a code throws to the caller instead
    /// of producing a URL without one.
    /// </summary>
    public async Task<string> BuildDownloadDriveFileUrl(string account, string token, string fileKey, string fileRevision, CancellationToken ct)
    {
        var exchangeCode = await GetExchangeCodeForWeb(account, token, ct);

        return builder.BuildDownloadDriveFileUrl(account, fileKey, fileRevision, exchangeCode);
    }

    /// <summary>
    /// File details and the exchange code are requested at the same time, and a failure in either
    /// makes the method throw.
    /// </summary>
    public async Task<string> BuildBrowserDriveUrl(string account, string token, string fileKey, CancellationToken cancellationToken)
    {
        Task<FileDetails> fileDetailsTask = brivoVia.FileDetails(account, token, account, fileKey, cancellationToken);
        Task<string> exchangeCodeTask = GetExchangeCodeForWeb(account, token, cancellationToken);

        await Task.WhenAll(fileDetailsTask, exchangeCodeTask);

        // Both tasks have already completed, so these awaits only unwrap results, or rethrow the
        // original exception.
        FileDetails fileDetails = await fileDetailsTask;

        // A file with no parent yields an empty folder key, which is passed to the builder as it
        // is.
        string parentDirKey = fileDetails.Parent?.Key ?? string.Empty;

        UserData userData = new(await exchangeCodeTask, account);

        return builder.BuildBrowserDriveUrl(parentDirKey, userData);
    }

    /// <summary>
    /// Only the payment-page URLs use this. Any exception is logged and turned into null unless
    /// cancellation was requested, and in that case the exception propagates, so a cancelled
    /// request is never mistaken for a missing code.
    /// </summary>
    private async Task<string?> GetExchangeCodeForPaymentPage(string account, string token, CancellationToken ct)
    {
        try
        {
            return await GetExchangeCodeForWeb(account, token, ct);
        }
        catch (Exception ex) when (!ct.IsCancellationRequested)
        {
            logger.LogWarn("No exchange code for a payment page; the page will ask the user to sign in.", ex);
            return null;
        }
    }

    /// <summary>
    /// Every web exchange code is requested with the same fixed string. The cancellation token is
    /// passed through, so cancelling aborts the request.
    /// </summary>
    private Task<string> GetExchangeCodeForWeb(string account, string token, CancellationToken ct)
    {
        return brivoVia.GetExchangeCode(account, token, "com.quarefen.web", ct);
    }
}
