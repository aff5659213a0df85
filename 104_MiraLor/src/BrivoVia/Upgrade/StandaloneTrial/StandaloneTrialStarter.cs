/*
 * Starts a standalone trial by saving a trial payment to the service, then records it locally and
 * reloads purchase state. StartIfNeededAsync acts only when the app is not premium, a trial is
 * available, and the trial configuration is enabled with a non-blank in-app ID. The payment
 * carries origin "PARTNER_TRIAL", the same value OneOffFullPricePeriod filters expired
 * subscriptions by. The server status is mapped to a result. Exceptions are logged and do not
 * propagate, and the result reached before the failure is returned.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using QuareFen.Configuration.Installer;
using QuareFen.Constants;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Monetization.Premium;
using QuareFen.BrivoVia;
using MiraLor.Controls.Dialogs.Login.Bag;
using OfficeSuite.BrivoVia.Contracts;
using OfficeSuite.BrivoVia.Data.SavePayment;
using MiraLor.ABTests;
using MiraLor.AppMode;
using MiraLor.Controls.Dialogs.Trial.TrialAvailability;
using MiraLor.Controls.Dialogs.Trial.TrialConfigProvider;
using MiraLor.OfficeSuiteUrl;
using MiraLor.Partners;
using MiraLor.Settings.StandaloneTrial;
using MiraLor.TagManager.Providers.ABTests;
using MiraLor.Utils;

namespace MiraLor.BrivoVia.Upgrade.StandaloneTrial;

public class StandaloneTrialStarter(
    IBrivoViaService brivoViaService,
    IApplicationMode applicationMode,
    ITrialAvailability trialAvailability,
    ITrialConfigurationProvider trialConfigurationProvider,
    IInstallDataRegistries installDataRegistries,
    ICountryCodeProvider countryCodeProvider,
    Func<ApplicationID> moduleIdProvider,
    IABTestGroup abTestGroupProvider,
    IFirstStartUpDateProvider firstStartUpDateProvider,
    IStandaloneTrialSettingsService standaloneTrialSettingsService,
    IPartnerProvider partnerProvider,
    ILogger logger) : IStandaloneTrialStarter
{
    public async Task<StandaloneTrialStartResult> StartIfNeededAsync(CancellationToken ct)
    {
        // Stays NotStarted when a precondition fails or an exception occurs before the status is
        // mapped.
        StandaloneTrialStartResult result = StandaloneTrialStartResult.NotStarted;
        try
        {
            // The conditions short-circuit, so the trial configuration is read only after the
            // premium and availability checks pass.
            if (!applicationMode.IsPremium && trialAvailability.IsTrialAvailable && TryGetTrialInApp(out string inApp))
            {
                User user = brivoViaService.User;
                Payment payment = await CreatePayment(inApp);
                // A logged-in user saves the payment against their account and token; otherwise it
                // is saved without them.
                SavePaymentResult saveResult = user.IsLogged
                    ? await brivoViaService.Api.SavePayment(user.Account, user.Token, payment, ct)
                    : await brivoViaService.Api.SavePayment(payment, ct);

                // Any status other than the three listed, including null, counts as not started.
                result = saveResult.Status switch
                {
                    "ok" => StandaloneTrialStartResult.Started,
                    "paymentAlreadyExistsForThisUser" =>
                        StandaloneTrialStartResult.AlreadyStartedForThisUser,
                    "paymentAlreadyExistsForAnotherUser" =>
                        StandaloneTrialStartResult.AlreadyStartedForAnotherUser,
                    _ => StandaloneTrialStartResult.NotStarted
                };

                // Both "already exists" outcomes also mark the trial as consumed for this in-app
                // ID before purchase state is reloaded.
                if (result != StandaloneTrialStartResult.NotStarted)
                {
                    standaloneTrialSettingsService.ConsumeTrial(inApp);
                    await brivoViaService.RefreshPurchase();
                }
            }
        }
        catch (Exception ex)
        {
            // If ConsumeTrial or RefreshPurchase throws, result keeps its started value and is
            // still returned.
            logger.LogError("Error starting standalone trial.", ex);
        }

        return result;
    }

    public bool IsTrialConsumed()
    {
        // Returns false when the configuration is disabled or the in-app ID is blank, whatever the
        // stored state.
        return TryGetTrialInApp(out string inApp) && standaloneTrialSettingsService.IsTrialConsumed(inApp);
    }

    private bool TryGetTrialInApp(out string inApp)
    {
        OfficeSuite.TagManager.Trial.StandaloneTrial config = trialConfigurationProvider.GetTrialConfig().StandaloneTrial;
        inApp = config.InApp;
        return config.IsEnabled && !string.IsNullOrWhiteSpace(inApp);
    }

    private async Task<Payment> CreatePayment(string inApp)
    {
        // The success flags from these reads are ignored, so whatever the out values hold goes
        // into the payload.
        installDataRegistries.TryReadInstallerId(out string installerId);
        string installerAnalyticsId = null;
        installDataRegistries.TryReadInstallerAnalyticsId(out installerAnalyticsId);
        string countryCode = await countryCodeProvider.Provide();
        ApplicationID moduleId = moduleIdProvider();
        PaymentPayload payload = new()
        {
            PurchaseTime = new DateTimeOffset(DateTime.UtcNow).ToUnixTimeMilliseconds(),
            CountryCode = countryCode,
            ABTestGroup = abTestGroupProvider.ABTestGroup,
            GoPremiumSource = $"{moduleId}.auto",
            DaysAfterInstallation = firstStartUpDateProvider.GetDaysSinceFirstStartUp(),
            InstallationId = installerId,
            AnalyticsClientId = installerAnalyticsId,
            IsTrial = true,
            Partner = GetPartner()
        };

        return new Payment
        {
            InAppItemId = inApp,
            Origin = "PARTNER_TRIAL",
            Payload = payload
        };
    }

    private string GetPartner()
    {
        // The partner provider is tried first, then the installer's referrer; a null result
        // becomes an empty string.
        if (!partnerProvider.TryProvide(out string partner))
        {
            installDataRegistries.TryReadReferrer(out partner);
        }

        return partner ?? string.Empty;
    }
}
