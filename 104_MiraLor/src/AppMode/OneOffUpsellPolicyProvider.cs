/*
 * Decides whether the one-off upsell may be offered. GetPolicy reads the configuration on every
 * call: when it is disabled it returns the shared NoUpsellPolicy, and otherwise it returns a fresh
 * policy that allows an upsell only while the user holds no qualifying active subscription.
 */
namespace MiraLor.AppMode;

using System;
using System.Linq;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Monetization.Premium;
using MiraLor.TagManager.Providers;
using MiraLor.TagManager.Providers.AutoTrial;
using MiraLor.Utils;

public sealed class OneOffUpsellPolicyProvider : IUpsellPolicyProvider
{
    private readonly IOneOffUpsellConfigProvider configProvider;

    private readonly IDateTimeProvider dateTimeProvider;

    public OneOffUpsellPolicyProvider(IOneOffUpsellConfigProvider configProvider, IDateTimeProvider dateTimeProvider)
    {
        this.configProvider = configProvider;
        this.dateTimeProvider = dateTimeProvider;
    }

    /// <summary>
    /// Handlers are attached straight to the config provider's event, so this provider raises
    /// nothing itself.
    /// </summary>
    public event EventHandler Changed
    {
        add => configProvider.Changed += value;

        remove => configProvider.Changed -= value;
    }

    public IUpsellPolicy GetPolicy()
    {
        if (!configProvider.GetOneOffUpsellConfiguration().IsEnabled)
        {
            return NoUpsellPolicy.Instance;
        }

        return new OneOffUpsellPolicy(dateTimeProvider);
    }

    private sealed class OneOffUpsellPolicy : IUpsellPolicy
    {
        private readonly IDateTimeProvider dateTimeProvider;

        public OneOffUpsellPolicy(IDateTimeProvider dateTimeProvider)
        {
            this.dateTimeProvider = dateTimeProvider;
        }

        public bool CanUpsell(IPremiumState state)
        {
            return !HasSubscription(state);
        }

        private bool HasSubscription(IPremiumState state)
        {
            var now = dateTimeProvider.UtcNow;

            // A subscription counts only if it has an expiry, is not a partner trial, expires
            // after now and does not expire at DateTime.MaxValue. A future-dated subscription from
            // another origin blocks the upsell. An empty list lets the upsell through.
            return state.Subscriptions.Any(subscription => subscription.ValidTo is not null
                                                           && subscription.OriginId != "PARTNER_TRIAL"
                                                           && UnixTimeConverter.FromUnixTimestamp(subscription.ValidTo.Value) > now
                                                           && UnixTimeConverter.FromUnixTimestamp(subscription.ValidTo.Value) != DateTime.MaxValue);
        }
    }
}
