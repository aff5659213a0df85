/*
 * Builds URLs as strings for carts, web carts, the web paywall, Drive file download and Drive
 * browsing. The cart, web cart and paywall builders each come in pairs: one takes an account and
 * token first, and the other leaves them out but otherwise matches.
 */
namespace MiraLor.Cloud
{
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;

    public interface IWebUrlBuilder
    {
        /// <summary>
        /// The optional quantity, add-on and discount arguments come after the cancellation token.
        /// To set them by position, pass ct first; otherwise use named arguments. By default the
        /// quantity is 1, add-ons are null and discounts apply.
        /// </summary>
        Task<string> BuildCartUrl(
            string account,
            string token,
            string checkoutUrl,
            string clickedBy,
            string discountCode,
            string deviceId,
            string abTestGroup,
            string inApp,
            bool isTrialAvailable,
            string flow,
            string subscriptionId,
            string screenName,
            CancellationToken ct = default,
            int quantity = 1,
            IReadOnlyList<string> addOns = null,
            bool ignoreDiscounts = false,
            IReadOnlyList<string> selectedAddOns = null);

        /// <summary>
        /// The same cart URL contract, for callers that have no account or token to pass.
        /// </summary>
        Task<string> BuildCartUrl(
            string checkoutUrl,
            string clickedBy,
            string discountCode,
            string deviceId,
            string abTestGroup,
            string inApp,
            bool isTrialAvailable,
            string flow,
            string subscriptionId,
            string screenName,
            CancellationToken ct = default,
            int quantity = 1,
            IReadOnlyList<string> addOns = null,
            bool ignoreDiscounts = false,
            IReadOnlyList<string> selectedAddOns = null);

        /// <summary>
        /// Matches BuildCartUrl but adds a cartVersion argument just before the cancellation token.
        /// </summary>
        Task<string> BuildWebCartUrl(
            string account,
            string token,
            string checkoutUrl,
            string clickedBy,
            string discountCode,
            string deviceId,
            string abTestGroup,
            string inApp,
            bool isTrialAvailable,
            string flow,
            string subscriptionId,
            string screenName,
            string cartVersion,
            CancellationToken ct = default,
            int quantity = 1,
            IReadOnlyList<string> addOns = null,
            bool ignoreDiscounts = false,
            IReadOnlyList<string> selectedAddOns = null);

        /// <summary>
        /// Web cart URL without an account or token; cartVersion is still required.
        /// </summary>
        Task<string> BuildWebCartUrl(
            string checkoutUrl,
            string clickedBy,
            string discountCode,
            string deviceId,
            string abTestGroup,
            string inApp,
            bool isTrialAvailable,
            string flow,
            string subscriptionId,
            string screenName,
            string cartVersion,
            CancellationToken ct = default,
            int quantity = 1,
            IReadOnlyList<string> addOns = null,
            bool ignoreDiscounts = false,
            IReadOnlyList<string> selectedAddOns = null);

        /// <summary>
        /// Differs from the cart builders: it has no inApp, subscriptionId, quantity or add-on
        /// arguments, it takes an appLanguage, and its cancellation token has no default.
        /// </summary>
        Task<string> BuildWebPaywallUrl(
            string account,
            string token,
            string paywallUrl,
            string clickedBy,
            string discountCode,
            string deviceId,
            string abTestGroup,
            bool isTrialAvailable,
            string flow,
            string appLanguage,
            string screenName,
            CancellationToken ct);

        /// <summary>
        /// Paywall URL without an account or token; ct again has no default value.
        /// </summary>
        Task<string> BuildWebPaywallUrl(
            string paywallUrl,
            string clickedBy,
            string discountCode,
            string deviceId,
            string abTestGroup,
            bool isTrialAvailable,
            string flow,
            string appLanguage,
            string screenName,
            CancellationToken ct);

        /// <summary>
        /// Drive download URL for a file key and revision; account and token are required.
        /// </summary>
        Task<string> BuildDownloadDriveFileUrl(string account, string token, string fileKey, string fileRevision, CancellationToken ct);

        /// <summary>
        /// Browser URL for a Drive file key; unlike the download URL, it takes no revision.
        /// </summary>
        Task<string> BuildBrowserDriveUrl(
            string account,
            string token,
            string fileKey,
            CancellationToken cancellationToken);
    }
}
