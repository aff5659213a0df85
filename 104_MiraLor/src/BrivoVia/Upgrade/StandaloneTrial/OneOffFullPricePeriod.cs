/*
 * Decides whether the current time falls in a full-price window that opens when a partner trial
 * ends. Only the in-app ID named in the one-off upsell configuration qualifies, and the window
 * lasts FullPriceDays from the trial end. The end time comes from the standalone trial's ValidTo.
 * Failing that, it is the latest expiration among expired subscriptions whose origin is
 * "PARTNER_TRIAL".
 */
using System;
using System.Linq;
using QuareFen.Core.Contracts.Interfaces;
using MiraLor.AppMode;
using OfficeSuite.BrivoVia.Conversions;
using MiraLor.TagManager.Providers.AutoTrial;
using MiraLor.Utils;

namespace MiraLor.BrivoVia.Upgrade.StandaloneTrial;

public class OneOffFullPricePeriod : IOneOffFullPricePeriod
{
    private readonly IApplicationMode premiumState;
    private readonly IOneOffUpsellConfigProvider oneOffUpsellConfigProvider;
    private readonly IDateTimeProvider dateTimeProvider;

    public OneOffFullPricePeriod(
        IApplicationMode premiumState,
        IOneOffUpsellConfigProvider oneOffUpsellConfigProvider,
        IDateTimeProvider dateTimeProvider)
    {
        this.premiumState = premiumState;
        this.oneOffUpsellConfigProvider = oneOffUpsellConfigProvider;
        this.dateTimeProvider = dateTimeProvider;
    }

    public bool IsNowFor(string inApp)
    {
        OfficeSuite.TagManager.AutoTrial.OneOffUpsellConfiguration config = oneOffUpsellConfigProvider.GetOneOffUpsellConfiguration();
        // A null or empty inApp never matches, even when the configured ID is also empty.
        if (string.IsNullOrEmpty(inApp) || inApp != config.OneOffInApp)
        {
            return false;
        }

        long? trialEnd = GetTrialEnd();
        if (!trialEnd.HasValue)
        {
            return false;
        }

        TimeSpan fullPriceDuration = TimeSpan.FromDays(config.FullPriceDays);
        // Example: with FullPriceDays = 3 and a trial that ended one day ago, elapsed is 1 day and
        // the result is true. Before the end, elapsed is negative, and at exactly 3 days it is
        // false.
        TimeSpan elapsed = dateTimeProvider.UtcNow - UnixTimeConverter.FromUnixTimestamp(trialEnd.Value);
        return elapsed >= TimeSpan.Zero && elapsed < fullPriceDuration;
    }

    private long? GetTrialEnd()
    {
        // A standalone trial with an expiry date takes precedence over any expired subscriptions.
        if (premiumState.TryGetStandaloneTrial(out OfficeSuite.BrivoVia.Data.SubscriptionResult standaloneTrial) &&
            standaloneTrial.ValidTo.HasValue)
        {
            return standaloneTrial.ValidTo;
        }

        QuareFen.BrivoVia.Data.IPurchaseInfo purchase = premiumState.Purchase;
        // A null Purchase yields null here, so the method returns no end time.
        System.Collections.Generic.IEnumerable<OfficeSuite.BrivoVia.Data.ExpiredSubscription> expiredSubscriptions = purchase?.ExpiredSubscriptions;
        if (expiredSubscriptions == null)
        {
            return null;
        }

        // Max over nullable values returns null when no subscription matches, which makes IsNowFor
        // return false.
        return expiredSubscriptions
            .Where(subscription => subscription.Origin == "PARTNER_TRIAL")
            .Select(subscription => (long?)subscription.ExpirationTime)
            .Max();
    }
}
