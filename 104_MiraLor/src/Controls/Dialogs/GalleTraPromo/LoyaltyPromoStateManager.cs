/*
 * Decides whether the loyalty promo dialog should appear and which subscription qualifies for it.
 * ShouldShowDialog spaces displays by a configured number of days from the stored last-display
 * date. IsPromoAvailable needs four things: the config is enabled, the app is premium, at least
 * one subscription started more than the threshold days ago, and the current purchase lacks at
 * least one promo product feature. GetEligibleSubscriptionOrDefault applies the same age rule to
 * pick a subscription. All three read the clock from the injected provider.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuareFen.Configuration.LocalStorageSettings;
using QuareFen.Core.Contracts.Interfaces;
using MiraLor.TagManager.Providers.LoyaltyPromo;
using MiraLor.AppMode;
using MiraLor.AppMode.Purchases;
using MiraLor.Settings;
using MiraLor.Utils;
using OfficeSuite.BrivoVia.Conversions;
using OfficeSuite.BrivoVia.Data;
using OfficeSuite.Settings;
using OfficeSuite.TagManager.LoyaltyPromo;

namespace MiraLor.Controls.Dialogs.GalleTraPromo
{
    public class LoyaltyPromoStateManager
    {
        private IApplicationMode applicationMode;
        private ISharedSettingsRepository settingsRepository;
        private ILoyaltyPromoConfigProvider configProvider;
        private readonly ILoyaltyPromoProductPremiumFeatures loyaltyPromoProductPremiumFeatures;
        private readonly FeatureVerifier featureVerifier;
        private readonly IDateTimeProvider dateTimeProvider;

        public LoyaltyPromoStateManager(
            IApplicationMode applicationMode,
            ISharedSettingsRepository settingsRepository,
            ILoyaltyPromoConfigProvider configProvider,
            ILoyaltyPromoProductPremiumFeatures loyaltyPromoProductPremiumFeatures,
            FeatureVerifier featureVerifier,
            IDateTimeProvider dateTimeProvider)
        {
            this.applicationMode = applicationMode;
            this.settingsRepository = settingsRepository;
            this.configProvider = configProvider;

            this.loyaltyPromoProductPremiumFeatures = loyaltyPromoProductPremiumFeatures;
            this.featureVerifier = featureVerifier;

            this.dateTimeProvider = dateTimeProvider;
        }
        public bool ShouldShowDialog()
        {
            DateTime dialogLastDisplayed = settingsRepository.Read<ILoyaltyPromoSettings>().DialogLastDisplayed;
            // Only calendar dates are compared, so 23:59 one day and 00:01 the next count as one
            // full day. A frequency of zero or less always yields true.
            return (this.dateTimeProvider.UtcNow.Date - dialogLastDisplayed.Date).Days >= configProvider.GetLoyaltyPromoConfig().DialogFrequencyDays;
        }
        public bool IsPromoAvailable()
        {
            LoyaltyPromoConfiguration config = configProvider.GetLoyaltyPromoConfig();

            return config.IsEnabled
                && applicationMode.IsPremium
                && applicationMode.Subscriptions.Any(sub => sub.ValidFrom.HasValue && IsOlderThan(sub.ValidFrom.Value, config.OldSubscriptionThresholdDays))
                && DoesNotHaveAllPremiumFeatures(applicationMode.Purchase.Available, loyaltyPromoProductPremiumFeatures.PremiumFeatures);
        }

        public SubscriptionResult GetEligibleSubscriptionOrDefault()
        {
            // Returns null when no subscription passes the age rule. The config is re-read for
            // each subscription tested.
            return applicationMode.Subscriptions.FirstOrDefault(sub => sub.ValidFrom.HasValue && IsOlderThan(sub.ValidFrom.Value, configProvider.GetLoyaltyPromoConfig().OldSubscriptionThresholdDays));
        }

        private bool IsOlderThan(long validFrom, int daysThreshold)
        {
            DateTime subscriptionStartDate = UnixTimeConverter.FromUnixTimestamp(validFrom);
            // Unlike ShouldShowDialog, this uses fractional days against the exact time: with a
            // threshold of 30, a subscription that started 29.9 days ago is not old enough.
            return ((dateTimeProvider.UtcNow - subscriptionStartDate).TotalDays >= daysThreshold);
        }

        private bool DoesNotHaveAllPremiumFeatures(IReadOnlyDictionary<string, string> features, IEnumerable<string> premiumFeatures)
        {
            // True as soon as any listed feature is unsupported; an empty feature list makes All
            // true, so this returns false and the promo is unavailable.
            return !premiumFeatures.All(feature => featureVerifier.IsFeatureSupported(feature, features));
        }
    }
}
