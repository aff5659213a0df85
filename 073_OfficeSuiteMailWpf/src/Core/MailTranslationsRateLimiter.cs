/*
 * Checks a mail translation request against two configured caps: a running per-user total of
 * translated symbols kept in application settings, and a per-mail size. Both public methods run
 * their settings work through the injected dispatcher. CheckLimitsAsync reads the configuration on
 * every call and only reports a result; it never changes the stored total.
 * AddToTranslatedSymbolsPerUserAsync is the only place the total grows, so usage counts only once
 * it is reported after a translation.
 */
using OfficeSuite.Mail.Core.Interfaces;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Wpf.Core;
using OfficeSuite.Settings;
using System.Threading.Tasks;
using OfficeSuite.Organizer.Core.Interfaces;
using OfficeSuite.Organizer.Core.Translation;

namespace OfficeSuite.Mail.Wpf.Core
{
    internal class MailTranslationsRateLimiter : IMailTranslationsRateLimiter
    {
        private readonly IOrganizerConfigurationProvider organizerConfigurationProvider;
        private readonly IApplicationSettingsRepository applicationSettingsRepository;
        private readonly ITranslationAnalyticsService translationAnalyticsService;
        private readonly IDispatcher dispatcher;

        public MailTranslationsRateLimiter(
            IOrganizerConfigurationProvider organizerConfigurationProvider, 
            IApplicationSettingsRepository applicationSettingsRepository, 
            ITranslationAnalyticsService translationAnalyticsService,
            IDispatcher dispatcher)
        {
            this.organizerConfigurationProvider = organizerConfigurationProvider;
            this.applicationSettingsRepository = applicationSettingsRepository;
            this.translationAnalyticsService = translationAnalyticsService;
            this.dispatcher = dispatcher;
        }

        public async Task<MailTranslationsRateLimiterResult> CheckLimitsAsync(int symbolsToTranslateCount)
        {
            // The async lambda makes the dispatcher return a nested task, so Unwrap yields the
            // inner result.
            return await dispatcher.InvokeAsync(async () =>
            {
                var config = organizerConfigurationProvider.GetMailTranslationsConfig();

                MailTranslationsRateLimiterResult result = MailTranslationsRateLimiterResult.Success;

                // The per-user limit is checked first, so a request over both limits reports
                // MaxSymbolsPerUserLimitReached. Example: 900 already translated, 200 requested, cap 1000 gives
                // 1100 > 1000.
                if (applicationSettingsRepository.Read<IOrganizerWpfSettings>().TranslatedSymbolsPerUser + symbolsToTranslateCount > config.MaxSymbolsPerUser)
                {
                    result = MailTranslationsRateLimiterResult.MaxSymbolsPerUserLimitReached;

                    // The sent flag is set only when the send reports success, so a failed send is
                    // tried again on the next over-limit check.
                    applicationSettingsRepository.ReadWriteAtomic(settings =>
                    {
                        if (!settings.MaxTranslatedSymbolsPerUserReachedAnalyticsSent &&
                            translationAnalyticsService.TrySendTranslationLimitPerUserReachedAnalytics())
                        {
                            settings.MaxTranslatedSymbolsPerUserReachedAnalyticsSent = true;
                        }
                    });
                }
                else if (symbolsToTranslateCount > config.MaxSymbolsPerMail)
                {
                    result = MailTranslationsRateLimiterResult.MaxSymbolsPerMailLimitReached;

                    translationAnalyticsService.TrySendTranslationLimitPerEmailReachedAnalytics();
                }

                return result;
            }).Unwrap();
        }

        /// <summary>
        /// Adds the count with no limit check. The success analytics call runs after the dispatcher
        /// work, outside it.
        /// </summary>
        public async Task AddToTranslatedSymbolsPerUserAsync(int symbolsCount)
        {
            await dispatcher.InvokeAsync(async () =>
            {
                applicationSettingsRepository.ReadWriteAtomic(settings =>
                {
                    settings.TranslatedSymbolsPerUser += symbolsCount;
                });
            });
            
            translationAnalyticsService.TrySendTranslationSuccessfulAnalytics();
        }
    }
}
