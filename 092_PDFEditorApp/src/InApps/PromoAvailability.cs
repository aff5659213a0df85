/*
 * Tracks which retention promotions apply to the current user. One is a win-back offer tied to an
 * expiring or already expired personal subscription. The other is a long-term-free-user promo
 * whose state comes from a provider and stored settings. Init recomputes both during construction,
 * and again through the dispatcher whenever the application mode changes or purchases are
 * refreshed. Each recompute raises the matching event and pushes the state to the tag-manager
 * config provider only when that state actually changed. Win-back visibility also depends on
 * display counters in WinBackSettingsHelper, which are cleared when the tracked expiration time
 * changes.
 */
using QuareFen.Core.Contracts.Interfaces;
using OfficeSuite.Settings;
using PDFCommon.Utils;
using PDFEditor.Apps.Common.Settings;
using PDFEditorApp.TagManager;
using PDFEditorApp.TagManager.Configurations;
using System;
using WinbackState = MiraLor.Controls.Dialogs.WinBack.WinbackState;
using System.Linq;
using System.Collections.Generic;
using QuareFen.Telemetry;
using PDFCommon.Settings;
using PDFEditor.Apps.Common.Utils;
using MiraLor.AppMode.Purchases;
using System.Text.Json;

namespace PDFEditorApp.InApps
{
    class PromoAvailability : IPromoAvailability
    {
        private readonly PdfExtraTagManagerConfigProvider tagManagerConfigProvider;
        private readonly MiraLor.AppMode.IApplicationMode applicationMode;
        private readonly LongTermFreeUserPromoStateProvider longTermFreeUserPromoStateProvider;
        /// <summary>
        /// Lazy, so the settings are read from the repository once, on the first Init, and the same
        /// object is reused by every later recompute.
        /// </summary>
        private readonly Lazy<ILongTermFreeUserPromoSettings> longTermFreeUserPromoSettings;

        public bool WinBackBanderolAvailable { get; private set; }

        public bool WinBackDialogAvailable { get; private set; }

        /// <summary>
        /// InitWinBack does not reset this value, so it keeps the last processed expiration even
        /// when the state falls back to noPromo.
        /// </summary>
        public DateTime WinBackExpirationDateTime { get; private set; }

        public WinbackState WinbackState { get; private set; } = WinbackState.noPromo;
        
        public LongTermFreeUserPromoState LongTermFreeUserPromoState { get; private set; }

        public event EventHandler<WinbackState> WinBackStateChanged;

        public event EventHandler<LongTermFreeUserPromoState> LongTermFreeUserPromoStateChanged;

        public PromoAvailability(
            PdfExtraTagManagerConfigProvider tagManagerConfigProvider, 
            MiraLor.AppMode.IApplicationMode applicationMode,
            IDispatcher dispatcher,
            ISharedSettingsRepository settingsRepository,
            LongTermFreeUserPromoStateProvider longTermFreeUserPromoStateProvider)
        {
            this.tagManagerConfigProvider = tagManagerConfigProvider;
            this.applicationMode = applicationMode;
            this.longTermFreeUserPromoStateProvider = longTermFreeUserPromoStateProvider;
            this.longTermFreeUserPromoSettings = new Lazy<ILongTermFreeUserPromoSettings>(() => settingsRepository.Read<ILongTermFreeUserPromoSettings>());

            // Runs synchronously before the handlers below are attached, so the properties are
            // populated when the constructor returns. No event subscribers exist yet at that
            // point.
            Init();

            // Later recomputes are queued on the dispatcher instead of running on the thread that
            // raised the event.
            applicationMode.ModeChanged += 
                (_, _) => dispatcher.InvokeAsync(Init);
            
            // A purchase refresh can change the subscription lists, so it triggers the same
            // recompute.
            MiraLor.BrivoVia.BrivoVia.Instance.PurchaseRefreshed +=
                (_, _) => dispatcher.InvokeAsync(Init);
        }

        private void Init()
        {
            InitWinBack();
            InitLongTermFreeUserPromo();
        }

        private void InitLongTermFreeUserPromo()
        {
            var newState = longTermFreeUserPromoStateProvider.GetState(longTermFreeUserPromoSettings.Value);
            // This comparison prevents a duplicate notification when a refresh produces the same
            // state.
            if (LongTermFreeUserPromoState != newState)
            {
                LongTermFreeUserPromoState = newState;
                LongTermFreeUserPromoStateChanged?.Invoke(this, LongTermFreeUserPromoState);
                // Subscribers are notified before the tag-manager config is updated.
                tagManagerConfigProvider.UpdateLongTermFreeUserPromoState(LongTermFreeUserPromoState); 
            }
        }

        private void InitWinBack()
        {
            // The old state is captured before the reset, so a pass that ends in the same state
            // raises no event.
            var oldWinbackState = WinbackState;
            // Starting from noPromo with both flags false means a disabled config, a null
            // subscription list or no eligible subscription all leave the promo off.
            WinbackState = WinbackState.noPromo;
            WinBackBanderolAvailable = false;
            WinBackDialogAvailable = false;

            var config = tagManagerConfigProvider.GetWinBackConfig();

            if (config.IsEnabled)
            {
                // Premium users are checked for subscriptions about to expire, and other users for
                // subscriptions that have already expired.
                if (applicationMode.IsPremium)
                {
                    // The null-conditional turns a missing list into null. The soonest-expiring
                    // eligible subscription wins: expirations in 5 and 20 days pick the 5-day one.
                    var expiringSubscription = applicationMode.Purchase.ExpiringSubscriptions?
                        .Where(IsEligible)
                        .OrderBy(sub => sub.ExpirationTime)
                        .FirstOrDefault();

                    if (expiringSubscription != null)
                    {
                        ProcessWinBackSubscription(expiringSubscription.ExpirationTime, config);
                    }
                }
                else
                {
                    // Here the most recently expired eligible subscription wins: subscriptions
                    // that expired 2 and 40 days ago pick the 2-day one.
                    var expiredSubscription = applicationMode.Purchase.ExpiredSubscriptions?
                        .Where(IsEligible)
                        .OrderByDescending(sub => sub.ExpirationTime)
                        .FirstOrDefault();

                    if (expiredSubscription != null)
                    {
                        ProcessWinBackSubscription(expiredSubscription.ExpirationTime, config);
                    }
                }
            }

            if (WinbackState != oldWinbackState)
            {
                WinBackStateChanged?.Invoke(this, WinbackState);
                tagManagerConfigProvider.UpdateWinbackState(WinbackState);
            }
        }

        private void ProcessWinBackSubscription(long expirationTime, WinBackConfiguration config)
        {
            WinBackExpirationDateTime = OfficeSuite.BrivoVia.Conversions.UnixTimeConverter.FromUnixTimestamp(expirationTime);

            var daysLeftDouble = (WinBackExpirationDateTime - DateTime.UtcNow).TotalDays;
            // Example with FreeTrialThresholdDays 3: expiring in 4 days gives phase1, expired 2.5
            // days ago (-2.5) gives pastPhase1, and expired 3 or more days ago gives
            // pastFreeTrial.
            WinbackState = daysLeftDouble < 0
                ? (daysLeftDouble <= -config.FreeTrialThresholdDays ? WinbackState.pastFreeTrial : WinbackState.pastPhase1)
                : WinbackState.phase1;

            // The cast truncates toward zero, so 3.7 becomes 3 and -2.5 becomes -2.
            int daysLeft = (int)daysLeftDouble;
            // With DaysBeforeExpirationThreshold 7, daysLeft 3 passes and 10 does not. Expired
            // subscriptions, whose daysLeft is zero or negative, pass whenever the threshold is
            // positive.
            if (daysLeft < config.DaysBeforeExpirationThreshold)
            {
                var banderolSettings = WinBackSettingsHelper.BanderolSettings;
                var dialogSettings = WinBackSettingsHelper.DialogSettings;

                // Stored display counters belong to a single expiration time. A subscription with
                // a different expiration clears them.
                if (expirationTime != WinBackSettingsHelper.ExpirationTime)
                {
                    ClearWinBackSettings(expirationTime);
                }

                // These flags are cleared in InitWinBack and set to true only here.
                if (ShouldDisplayWinBack(daysLeft, config, banderolSettings))
                {
                    WinBackBanderolAvailable = true;
                }

                if (ShouldDisplayWinBack(daysLeft, config, dialogSettings))
                {
                    WinBackDialogAvailable = true;
                }
            }
        }

        private static bool ShouldDisplayWinBack(int daysLeft, WinBackConfiguration config, PdfExtraWinBackDisplaySettings settings)
        {
            // Null settings give false. Otherwise total views must stay below MaxViews. On the
            // stored DisplayDay, the per-day count is checked against MaxViewsPerDay. On any other
            // day, daysLeft must be more than DaysBetweenViews below DisplayDay: with DisplayDay
            // 10 and gap 3, daysLeft 6 passes (9 < 10) and 7 does not (10 < 10 is false).
            return settings != null
                && settings.DisplayCount < config.MaxViews
                && (daysLeft == settings.DisplayDay
                    ? settings.DisplayCountPerDay < config.MaxViewsPerDay
                    : (daysLeft + config.DaysBetweenViews) < settings.DisplayDay);
        }

        private static void ClearWinBackSettings(long expirationTime)
        {
            // Records the new expiration, so later passes with the same expiration keep whatever
            // counters are stored afterwards.
            WinBackSettingsHelper.ExpirationTime = expirationTime;
            WinBackSettingsHelper.DialogSettings = null;
            WinBackSettingsHelper.BanderolSettings = null;
        }

        /// <summary>
        /// "!= true" treats a null trial flag as not in trial. Subscriptions that were in a trial
        /// are excluded.
        /// </summary>
        private static bool IsEligible(OfficeSuite.BrivoVia.Data.ExpiredSubscription expiredSubscription) =>
            expiredSubscription.WasInTrialPeriod != true &&
            IsPersonalSubscription(expiredSubscription.NumAccounts, expiredSubscription.HasVariableAccounts);

        /// <summary>
        /// An expiring subscription also qualifies only if the benefits after expiration would not
        /// keep either premium feature.
        /// </summary>
        private static bool IsEligible(OfficeSuite.BrivoVia.Data.ExpiringSubscription expiringSubscription) =>
            expiringSubscription.InTrialPeriod != true &&
            IsPersonalSubscription(expiringSubscription.NumAccounts, expiringSubscription.HasVariableAccounts)
            && WillPremiumExpire(expiringSubscription.UserBenefitsAfterExpiration.Features);
        

        /// <summary>
        /// Personal means exactly one account and no variable account count.
        /// </summary>
        private static bool IsPersonalSubscription(int numAccounts, bool hasVariableAccounts) => 
            numAccounts == 1 && hasVariableAccounts == false;

        /// <summary>
        /// A missing key leaves the out value null, which is not "yes". For example, features
        /// holding only the one-off key set to "yes" return false, so that subscription is not
        /// eligible.
        /// </summary>
        private static bool WillPremiumExpire(Dictionary<string, string> features)
        {
            features.TryGetValue("OSP-W-PDF-EXTRA", out var winback);
            features.TryGetValue(PdfEditorOneOffFeatures.CurrentOneOffFeature, out var oneOff);

            return winback != "yes" && oneOff != "yes";
        }
    }
}
