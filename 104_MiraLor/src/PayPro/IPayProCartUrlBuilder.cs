/*
 * Builds a PayPro cart URL asynchronously from checkout, tracking and trial parameters, and
 * honours a cancellation token.
 */
using System.Threading;
using System.Threading.Tasks;

namespace MiraLor.PayPro
{
    public interface IPayProCartUrlBuilder
    {
        Task<string> BuildCartUrl(string account, string token, string checkoutUrl, string clickedBy,
            string discountCode, string deviceId, string abTestGroup, string inApp, bool isTrialAvailable,
            string flow, string guid, CancellationToken ct);

        /// <summary>
        /// Same as the first overload, but without the account and token arguments.
        /// </summary>
        Task<string> BuildCartUrl(string checkoutUrl, string clickedBy, string discountCode, string deviceId,
            string abTestGroup, string inApp, bool isTrialAvailable, string flow, string guid,
            CancellationToken ct);
    }
}
