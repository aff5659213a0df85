/*
 * Starts a partner trial by registering a trial payment with the BrivoVia service.
 * StartIfNeededAsync stops early for premium users or when no trial is available. Otherwise it
 * builds a payment with CreatePayment from the trial in-app item in the partner monetization
 * config. It sends the payment with the user's account and token when the user is logged in, and
 * anonymously when not. If the status is accepted, it marks that trial as consumed and refreshes
 * purchases. Any exception is logged and not rethrown.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using MiraLor.AppMode;
using MiraLor.ABTests;
using MiraLor.Controls.Dialogs.Trial.TrialAvailability;
using MiraLor.Partners;
using MiraLor.Settings.StandaloneTrial;
using MiraLor.TagManager.Providers.ABTests;
using MiraLor.TagManager.Providers.PartnerMonetization;
using MiraLor.Utils;
using QuareFen.Configuration.Installer;
using QuareFen.Constants;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.BrivoVia;
using OfficeSuite.BrivoVia.Contracts;
using OfficeSuite.BrivoVia.Data.SavePayment;
using OfficeSuite.TagManager.PartnerMonetization;

namespace MiraLor.BrivoVia.Upgrade.Partners
{
    internal class PartnerTrialStarter : IStandaloneTrialStarter
    {
        private readonly IBrivoViaService brivoViaService;
        private readonly IInstallDataRegistries installDataRegistries;
        private readonly ICountryCodeProvider countryCodeProvider;
        /// <summary>
        /// Invoked inside CreatePayment on each call, so GoPremiumSource uses the application id
        /// current at payment time.
        /// </summary>
        private readonly Func<ApplicationID> moduleIdProvider;
        private readonly IABTestGroup abTestGroupProvider;
        private readonly IFirstStartUpDateProvider firstStartUpDateProvider;
        private readonly IPartnerMonetizationConfigProvider monetizationConfigProvider;
        private readonly IStandaloneTrialSettingsService standaloneTrialSettingsService;
        private readonly IPartnerProvider partnerProvider;
        private readonly IApplicationMode applicationMode;
        private readonly ITrialAvailability trialAvailability;
        private readonly ILogger logger;

        public PartnerTrialStarter(
            IBrivoViaService brivoViaService,
            IApplicationMode applicationMode,
            ITrialAvailability trialAvailability,
            IInstallDataRegistries installDataRegistries,
            ICountryCodeProvider countryCodeProvider,
            Func<ApplicationID> moduleIdProvider,
            IABTestGroup abTestGroupProvider,
            IFirstStartUpDateProvider firstStartUpDateProvider,
            IPartnerMonetizationConfigProvider monetizationConfigProvider,
            IStandaloneTrialSettingsService standaloneTrialSettingsService,
            IPartnerProvider partnerProvider,
            ILogger logger)
        {
            this.brivoViaService = brivoViaService;
            this.applicationMode = applicationMode;
            this.trialAvailability = trialAvailability;
            this.installDataRegistries = installDataRegistries;
            this.countryCodeProvider = countryCodeProvider;
            this.moduleIdProvider = moduleIdProvider;
            this.abTestGroupProvider = abTestGroupProvider;
            this.firstStartUpDateProvider = firstStartUpDateProvider;
            this.monetizationConfigProvider = monetizationConfigProvider;
            this.standaloneTrialSettingsService = standaloneTrialSettingsService;
            this.partnerProvider = partnerProvider;
            this.logger = logger;
        }

        public async Task StartIfNeededAsync(CancellationToken ct)
        {
            try
            {
                // Returning here sends nothing and leaves the trial unconsumed, so a later call
                // can still start it once the user is not premium and a trial is available.
                if (applicationMode.IsPremium || !trialAvailability.IsTrialAvailable)
                {
                    return;
                }

                var user = brivoViaService.User;
                PartnerMonetizationWithTrialConfiguration config =
                    monetizationConfigProvider.GetPartnerMonetizationConfiguration();
                // The payment is built before the login check, so both SavePayment overloads
                // receive the same payload; only the credentials differ.
                var payment = await CreatePayment(config.TrialInApp);
                SavePaymentResult result;
                if (user.IsLogged)
                {
                    result = await brivoViaService.Api.SavePayment(user.Account, user.Token, payment, ct);
                }
                else
                {
                    result = await brivoViaService.Api.SavePayment(payment, ct);
                }

                // Both already-exists statuses count as success, so a repeat call for a payment
                // the service already holds still consumes the trial locally and refreshes
                // purchases. Any other status leaves both untouched.
                if (result.Status == "ok"
                    || result.Status == "paymentAlreadyExistsForThisUser"
                    || result.Status == "paymentAlreadyExistsForAnotherUser")
                {
                    // The trial is consumed before the refresh; if RefreshPurchase throws, the
                    // trial stays consumed and the error is only logged.
                    standaloneTrialSettingsService.ConsumeTrial(config.TrialInApp);
                    await brivoViaService.RefreshPurchase();
                }
            }
            catch (Exception exception)
            {
                // Only the message is logged, not the stack trace. A cancellation through ct also
                // ends up here, since OperationCanceledException derives from Exception.
                var message = "Error starting partner trial: " + exception.Message;
                logger.LogError(message);
            }
        }

        /// <summary>
        /// Gathers installer ids, country, module id, A/B group, install age and partner into a
        /// Payment marked as a trial with origin PARTNER_TRIAL.
        /// </summary>
        private async Task<Payment> CreatePayment(string inApp)
        {
            // Both boolean results are discarded, so a failed read does not stop the payment; the
            // payload carries whatever the out parameter holds.
            installDataRegistries.TryReadInstallerId(out string installerId);
            installDataRegistries.TryReadInstallerAnalyticsId(out string analyticsId);

            string country = await countryCodeProvider.Provide();
            ApplicationID id = moduleIdProvider.Invoke();

            // A missing partner becomes an empty string in the payload, never null.
            if (!partnerProvider.TryProvide(out string partner))
            {
                partner = string.Empty;
            }

            // PurchaseTime is the current UTC time in Unix milliseconds, so one second past the
            // epoch gives 1000. GoPremiumSource is the module id's string form followed by
            // ".auto".
            return new Payment
            {
                InAppItemId = inApp,
                Origin = "PARTNER_TRIAL",
                Payload = new PaymentPayload
                {
                    PurchaseTime = new DateTimeOffset(DateTime.UtcNow).ToUnixTimeMilliseconds(),
                    CountryCode = country,
                    ABTestGroup = abTestGroupProvider.ABTestGroup,
                    GoPremiumSource =
                        $"{id}.auto",
                    DaysAfterInstallation = firstStartUpDateProvider.GetDaysSinceFirstStartUp(),
                    InstallationId = installerId,
                    AnalyticsClientId = analyticsId,
                    IsTrial = true,
                    Partner = partner
                }
            };
        }
    }
}
