/*
 * Starts a no-card trial by saving a trial payment for the signed-in user through the service API
 * and turning the returned status into a TrialProcessResult. Process builds the payment payload
 * from the install registries, country code, A/B test group, first start-up date and current
 * module, sends it, and passes the result to HandleSavePaymentResult. When the server reports that
 * this user already has a payment, purchase data is refreshed from the API, and the application
 * mode then decides which localized message is returned.
 */
using MiraLor.TagManager.Providers.ABTests;
using MiraLor.Utils;
using MiraLor.Utils.Analytics;
using OfficeSuite.Localization;
using OfficeSuite.BrivoVia.Data.SavePayment;
using OfficeSuite.BrivoVia.Contracts;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MiraLor.BrivoVia.Features;
using MiraLor.ABTests;
using MiraLor.Controls.Dialogs.Login.Bag;
using MiraLor.BrivoVia;
using QuareFen.BrivoVia;

namespace MiraLor.Controls.Dialogs.Trial.TrialWithoutCard;

public class TrialSubscriptionProcessor(IBrivoViaService brivoViaService,
    IProductFeatures productFeatures,
    AppMode.IApplicationMode applicationMode,
    QuareFen.Configuration.Installer.IInstallDataRegistries registries,
    IABTestGroup abTestGroup,
    FirstStartUpDateProvider firstStartUpDateProvider,
    CountryCodeProvider countryCodeProvider,
    Func<ApplicationID> moduleIdProvider)
{
    /// <summary>
    /// Readonly copies of the primary-constructor parameters, so no dependency can be replaced
    /// after construction.
    /// </summary>
    private readonly IBrivoViaService brivoViaService = brivoViaService;
    private readonly IProductFeatures productFeatures = productFeatures;
    private readonly AppMode.IApplicationMode applicationMode = applicationMode;
    private readonly IABTestGroup abTestGroupProvider = abTestGroup;
    private readonly FirstStartUpDateProvider firstStartUpDateProvider = firstStartUpDateProvider;
    private readonly CountryCodeProvider countryCodeProvider = countryCodeProvider;
    private readonly Func<ApplicationID> moduleIdProvider = moduleIdProvider;
    private readonly QuareFen.Configuration.Installer.IInstallDataRegistries registries = registries;

    /// <summary>
    /// The user is read once, and its account and token are used for the save. Only the save call
    /// receives ct, because the payment is built before it.
    /// </summary>
    public async Task<TrialProcessResult> Process(string inApp, GA4UserFlowData userFlowData, CancellationToken ct)
    {
        var user = brivoViaService.User;
        var payment = await CreatePayment(inApp, userFlowData);
        var savePaymentResult = await brivoViaService.Api.SavePayment(user.Account, user.Token, payment, ct);

        return await HandleSavePaymentResult(savePaymentResult);
    }

    /// <summary>
    /// Statuses are matched exactly as strings, and any status not listed, null included, falls to
    /// the generic error. Only the already-exists-for-this-user case makes further awaited calls.
    /// </summary>
    private async Task<TrialProcessResult> HandleSavePaymentResult(SavePaymentResult savePaymentResult)
    {
        return savePaymentResult.Status switch
        {
            "ok" => new TrialProcessResult(true),
            "paymentAlreadyExistsForThisUser" => await HandleExistingPaymentForUser(),
            "paymentAlreadyExistsForAnotherUser" => new TrialProcessResult(false, LocalizersRegistry.Localize("EmailRegistration_TrialConsumedError")),
            _ => new TrialProcessResult(false, LocalizersRegistry.Localize("OSM_GenericErrorMessage"))
        };
    }

    /// <summary>
    /// Both API calls use CancellationToken.None, so the token given to Process does not affect
    /// them. The mode checks run only after HandlePurchaseData has completed. Premium with a
    /// registration trial gives the already-active text, non-premium with an expiring no-card trial
    /// gives the expired text, and any other combination, such as premium without that
    /// subscription, gives the generic error; this path never reports a started trial.
    /// </summary>
    private async Task<TrialProcessResult> HandleExistingPaymentForUser()
    {
        var userExtendedFeatures = await brivoViaService.Api.GetExtendedFeatures(brivoViaService.User.Account,
            brivoViaService.User.Token, productFeatures.Features, null, CancellationToken.None);

        var channelProducts = await brivoViaService.Api.GetChannelProducts(brivoViaService.User.Account,
            brivoViaService.User.Token,
            CancellationToken.None);

        await brivoViaService.HandlePurchaseData(userExtendedFeatures, channelProducts);

        // Check if user didn't consumed the trial
        var existingTrial = userExtendedFeatures.Subscriptions.FirstOrDefault(sub => sub.OriginId == "TRIAL_WITH_REGISTRATION");
        if (applicationMode.IsPremium && existingTrial != null)
        {
            return new TrialProcessResult(false, LocalizersRegistry.Localize("EmailRegistration_TrialAlreadyActive"));
        }

        if (!applicationMode.IsPremium && applicationMode.HasTrialWithoutCardExpiringSubscription)
        {
            return new TrialProcessResult(false, LocalizersRegistry.Localize("TrialExpiredBanderol"));
        }

        return new TrialProcessResult(false, LocalizersRegistry.Localize("OSM_GenericErrorMessage"));
    }

    /// <summary>
    /// All payload inputs are gathered first, and only the country code is awaited. The Origin
    /// value is the same text that HandleExistingPaymentForUser searches for among subscriptions.
    /// </summary>
    private async Task<OfficeSuite.BrivoVia.Data.SavePayment.Payment> CreatePayment(string inApp, GA4UserFlowData userFlowData)
    {
        // Retrieve additional information for the payment payload
        registries.TryReadInstallerId(out string installerId);
        registries.TryReadInstallerAnalyticsId(out string analyticsId);
        string countryCode = await countryCodeProvider.Provide();
        ApplicationID moduleId = moduleIdProvider();

        // Create the payment object
        return new OfficeSuite.BrivoVia.Data.SavePayment.Payment
        {
            InAppItemId = inApp,
            Origin = "TRIAL_WITH_REGISTRATION",
            Payload = new PaymentPayload
            {
                PurchaseTime = new DateTimeOffset(DateTime.UtcNow).ToUnixTimeMilliseconds(),
                CountryCode = countryCode,
                ABTestGroup = abTestGroupProvider.ABTestGroup,
                GoPremiumSource = $"{moduleId}.{userFlowData.HintType}.{userFlowData.TriggeredBy}",
                DaysAfterInstallation = firstStartUpDateProvider.GetDaysSinceFirstStartUp(),
                InstallationId = installerId,
                AnalyticsClientId = analyticsId,
                IsTrial = true
            }
        };
    }
}
