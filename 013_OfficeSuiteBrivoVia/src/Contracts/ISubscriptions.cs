using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.BrivoVia.Data.SavePayment;
using OfficeSuite.BrivoVia.Data;

namespace OfficeSuite.BrivoVia.Contracts
{
    /// <summary>
    /// The service's subscriptions module: trials and activation keys.
    /// </summary>
    public interface ISubscriptions
    {
        Task<bool> IsTrialConsumed(string inApp, CancellationToken ct);
        Task<bool> IsTrialConsumed(string account, string inApp, string token, CancellationToken ct);
        Task<CreateSubscriptionWithKeyResult> CreateSubscriptionWithKeyRequest(SubscriptionWithKeyRequest request, CancellationToken ct);
        Task<CreateSubscriptionWithKeyResult> CreateSubscriptionWithKeyRequest(string account, string token, SubscriptionWithKeyRequest request, CancellationToken ct);
        Task<KeyValidationResponse> ValidateKey(string activationKey, CancellationToken ct);
    }
}
