/*
 * Works out once, when constructed, whether a win-back banner and a win-back dialog may be shown
 * for a personal subscription and which win-back state applies. In premium mode it looks at the
 * eligible subscription that expires soonest; otherwise it looks at the most recently expired
 * eligible one. The days left until expiration decide the state and are also checked against the
 * configured display window. Stored per-subscription view counters are reset when the tracked
 * expiration time changes, and they limit how often each surface appears.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MiraLor.AppMode;
using MiraLor.BrivoVia.Features;
using MiraLor.Settings;
using MiraLor.Telemetry;
using MiraLor.TagManager.Providers;
using MiraLor.Utils;
using OfficeSuite.BrivoVia.Data;
using OfficeSuite.TagManager.PDFExtra.WinBack;

namespace PDFEditorApp.InApps
{
    public class WinbackAvailability : IWinbackAvailability, IChangeable
    {
        private readonly IWinBackConfigProvider winBackConfigProvider;
        private readonly IProductFeatures productFeatures;
        private readonly ApplicationMode applicationMode;

        public event EventHandler Changed;

        public WinbackAvailability(
            IWinBackConfigProvider winBackConfigProvider,
            IProductFeatures productFeatures,
            ApplicationMode applicationMode)
        {
            this.winBackConfigProvider = winBackConfigProvider;
            this.productFeatures = productFeatures;
            this.applicationMode = applicationMode;
            Init();
        }

        public bool BanderolAvailable { get; private set; }

        public bool DialogAvailable { get; private set; }

        public DateTime ExpirationDateTime { get; private set; }

        public WinbackState State { get; private set; }

        private void Init()
        {
            var config = winBackConfigProvider.GetWinBackConfig();
            // When win-back is disabled, every flag stays false and State keeps its default value.
            if (config.IsEnabled)
            {
                if (applicationMode.IsPremium)
                {
                    // The null-conditional means a missing list leaves subscription null, so
                    // nothing is processed.
                    var subscription = applicationMode.Purchase.ExpiringSubscriptions?
                        .Where(IsEligible)
                        .OrderBy(sub => sub.ExpirationTime)
                        .FirstOrDefault();
                    if (subscription != null)
                    {
                        ProcessSubscription(subscription.ExpirationTime, config);
                    }
                }
                else
                {
                    // Free mode picks the latest expiration, which is the subscription that lapsed
                    // most recently.
                    var subscription = applicationMode.Purchase.ExpiredSubscriptions?
                        .Where(IsEligible)
                        .OrderByDescending(sub => sub.ExpirationTime)
                        .FirstOrDefault();
                    if (subscription != null)
                    {
                        ProcessSubscription(subscription.ExpirationTime, config);
                    }
                }
            }
        }

        private void ProcessSubscription(long expirationTime, WinBackConfiguration config)
        {
            ExpirationDateTime = UnixTimeConverter.FromUnixTimestamp(expirationTime);
            // The fraction is kept: a subscription expiring in 36 hours gives 1.5.
            var daysLeft = (ExpirationDateTime - DateTime.UtcNow).TotalDays;
            // For example, with FreeTrialThresholdDays 30, daysLeft 3 gives Premium, -10 gives
            // Free and -45 gives FreeTrial.
            State = daysLeft >= 0 ? WinbackState.Premium :
                daysLeft <= -config.FreeTrialThresholdDays ? WinbackState.FreeTrial : WinbackState.Free;
            // The cast truncates toward zero, so -0.5 becomes 0 and 5.9 becomes 5.
            var daysLeftInt = (int)daysLeft;
            // Only dates inside the configured window are processed. With a threshold of 7,
            // daysLeft 5 passes and 10 does not.
            if (daysLeftInt < config.DaysBeforeExpirationThreshold)
            {
                var winBackSettings = OfficeSuiteConfiguration.Module.ReadOnly.PDFExtraApp.WinBackSettings;
                // Stored counters belong to one expiration time, so a different subscription
                // resets them before they are checked.
                if (expirationTime != winBackSettings.ExpirationTime)
                {
                    ClearSettings(expirationTime);
                }

                if (ShouldDisplay(daysLeftInt, config, winBackSettings.BanderolSettings))
                {
                    BanderolAvailable = true;
                }

                if (ShouldDisplay(daysLeftInt, config, winBackSettings.DialogSettings))
                {
                    DialogAvailable = true;
                }
            }
        }

        private bool ShouldDisplay(int daysLeft, WinBackConfiguration config, IPdfExtraWinBackDisplaySettings settings)
        {
            // Both surfaces use this check. The total view count must stay under MaxViews. On the
            // same day as the last view, the per-day count must stay under MaxViewsPerDay. On any
            // other day, enough days must have passed: with DisplayDay 5 and DaysBetweenViews 2,
            // daysLeft 2 gives 4 < 5 (allowed) and daysLeft 3 gives 5 < 5 (not allowed).
            return settings.DisplayCount < config.MaxViews &&
                   (daysLeft == settings.DisplayDay ? settings.DisplayCountPerDay < config.MaxViewsPerDay
                       : daysLeft + config.DaysBetweenViews < settings.DisplayDay);
        }

        private void ClearSettings(long expirationTime)
        {
            // Writes the new expiration time and nulls both display settings inside one settings
            // update.
            OfficeSuiteConfiguration.Module.Open(settings =>
            {
                settings.PDFExtraApp.WinBackSettings.ExpirationTime = expirationTime;
                settings.PDFExtraApp.WinBackSettings.DialogSettings = null;
                settings.PDFExtraApp.WinBackSettings.BanderolSettings = null;
            });
        }

        private bool IsEligible(ExpiredSubscription expiredSubscription)
        {
            // A null WasInTrialPeriod counts as not in trial, since only true excludes the
            // subscription.
            return expiredSubscription.WasInTrialPeriod != true && IsPersonalSubscription(expiredSubscription.NumAccounts, expiredSubscription.HasVariableAccounts);
        }

        private bool IsEligible(ExpiringSubscription expiringSubscription)
        {
            // An expiring subscription qualifies only if it is not in trial, is personal, and
            // loses the main feature after expiration.
            return expiringSubscription.InTrialPeriod != true
                   && IsPersonalSubscription(expiringSubscription.NumAccounts, expiringSubscription.HasVariableAccounts)
                   && WillPremiumExpire(expiringSubscription.UserBenefitsAfterExpiration.Features);
        }

        private bool IsPersonalSubscription(int numAccounts, bool hasVariableAccounts)
        {
            // Exactly one account with a fixed account count counts as personal.
            return numAccounts == 1 && !hasVariableAccounts;
        }

        private bool WillPremiumExpire(Dictionary<string, string> features)
        {
            // A missing main-feature key yields false, so the subscription is treated as one that
            // keeps premium.
            return features.TryGetValue(productFeatures.MainFeature, out var mainFeatureValue) && mainFeatureValue == "no";
        }
    }
}
