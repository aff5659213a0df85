using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.BrivoVia.Data.SavePayment;
using OfficeSuite.BrivoVia.Data;
using OfficeSuite.BrivoVia.Data.InApps;

namespace OfficeSuite.BrivoVia.Contracts
{
    /// <summary>
    /// The service's payments module: what the account (or, without account and token, this
    /// device) has bought and may use.
    /// </summary>
    public interface IPayments
    {
        Task<FeaturesResult> GetFeaturesInapp(string inappId, CancellationToken ct);
        Task<ExtendedFeaturesResult> GetExtendedFeatures(IEnumerable<string> productFeatures, string[] subKeys, CancellationToken ct);
        Task<ExtendedFeaturesResult> GetExtendedFeatures(string account, string token, IEnumerable<string> productFeatures, string[] subKeys, CancellationToken ct);
        Task<List<ChannelProductActivation>> GetChannelProducts(CancellationToken ct);
        Task<List<ChannelProductActivation>> GetChannelProducts(string account, string token, CancellationToken ct);
        Task<SavePaymentResult> SavePayment(Payment payment, CancellationToken ct);
        Task<SavePaymentResult> SavePayment(string account, string token, Payment payment, CancellationToken ct);
        Task<Dictionary<string, InAppStatus>> CanOfferPricingPlans(string account, string token, IEnumerable<string> inAppItems, CancellationToken ct);
        Task<ExtendSubscriptionResult> ExtendMicrosoftSubscription(string account, string token, MicrosoftStoreSubscriptionInfo subscriptionToCancel, MicrosoftStoreSubscriptionInfo subscriptionToExtend, int days, CancellationToken ct);
    }
}
