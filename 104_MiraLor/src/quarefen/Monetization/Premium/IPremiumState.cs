using System.Collections.Generic;
using OfficeSuite.BrivoVia.Data;
using QuareFen.BrivoVia.Services;

namespace QuareFen.Monetization.Premium
{
    /// <summary>
    /// The user's premium state as the analytics, banderols and upsell policies read it: premium or in trial, the
    /// purchase and the subscriptions behind it. The application mode holds it.
    /// </summary>
    public interface IPremiumState : IPremiumService
    {
        bool InTrial { get; }

        QuareFen.BrivoVia.Data.IPurchaseInfo Purchase { get; }

        IEnumerable<SubscriptionResult> Subscriptions { get; }
    }
}
