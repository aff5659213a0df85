/*
 * Decides whether the fallback promo may be shown for a given cart product. It reads the offer
 * configuration and rules out disabled offers, premium users, users with expired subscriptions and
 * a cart that already holds the offered in-app item. Otherwise it compares whole elapsed days
 * against one of two thresholds: days since the startup date if no display was ever recorded, or
 * days since the last display.
 */
using MiraLor.AppMode;
using MiraLor.Settings;
using MiraLor.TagManager.Providers.FallbackPromo;
using MiraLor.Utils;
using QuareFen.Core.Contracts.Interfaces;
using OfficeSuite.Settings;
using OfficeSuite.TagManager.FallbackPromo;
using System;

namespace MiraLor.Controls.Dialogs.FallbackPromo
{
    public class FallbackPromoAvailability : IFallbackPromoAvailability
    {
        private readonly IApplicationMode applicationMode;
        private readonly IFallbackOfferConfigProvider configProvider;
        private readonly ISharedSettingsRepository settingsRepository;
        private readonly IDateTimeProvider dateTimeProvider;
        private readonly IQuarefenRegistries quarefenRegistries;

        public FallbackPromoAvailability(IApplicationMode applicationMode,
                                         IFallbackOfferConfigProvider configProvider,
                                         ISharedSettingsRepository settingsRepository,
                                         IDateTimeProvider dateTimeProvider,
                                         IQuarefenRegistries quarefenRegistries)
        {
            this.applicationMode = applicationMode;
            this.configProvider = configProvider;
            this.settingsRepository = settingsRepository;
            this.dateTimeProvider = dateTimeProvider;
            this.quarefenRegistries = quarefenRegistries;
        }

        public bool IsPromoAvailable(string cartInApp)
        {
            FallbackOfferConfiguration fallbackOffer = this.configProvider.GetFallbackOfferConfiguration();

            // IsSame is an ordinal, case-sensitive comparison, and two null values count as the
            // same, which also blocks the promo.
            if (!fallbackOffer.IsEnabled || applicationMode.IsPremium || applicationMode.HasExpiredSubscriptions || IsSame(cartInApp, fallbackOffer.InApp))
            {
                return false;
            }

            DateTime currentDate = dateTimeProvider.UtcNow;
            DateTime lastDisplayedDate = this.settingsRepository.Read<IFallbackPromoSettings>().FallbackLastDisplayedUtc;

            int daysAgo;
            int showPromoAfterDays;
            // A MinValue last-displayed date is treated as never displayed, so the startup date
            // from the registry and the install threshold are used instead.
            if (lastDisplayedDate == DateTime.MinValue)
            {
                quarefenRegistries.TryReadStartupDate(out DateTime installedDate);

                // Days truncates, so 2 days and 23 hours counts as 2.
                daysAgo = (currentDate - installedDate).Days;
                showPromoAfterDays = fallbackOffer.InstalledDateThreshold;
            }
            else
            {
                daysAgo = (currentDate - lastDisplayedDate).Days;
                showPromoAfterDays = fallbackOffer.LastSeenDateThreshold;
            }

            // A promo shown less than 24 hours ago stays available regardless of threshold. For
            // example, shown 3 hours ago with a threshold of 7 gives daysAgo 0, so the result is
            // true. When the install date is used, only the threshold applies.
            return IsPromoDayToday(daysAgo, lastDisplayedDate) || daysAgo >= showPromoAfterDays;
        }

        private bool IsPromoDayToday(int daysAgo, DateTime lastSeenDate)
        {
            return lastSeenDate != DateTime.MinValue && daysAgo == 0;
        }

        private bool IsSame(string cartInApp, string fallbackInApp)
        {
            return string.Equals(cartInApp, fallbackInApp);
        }
    }
}
