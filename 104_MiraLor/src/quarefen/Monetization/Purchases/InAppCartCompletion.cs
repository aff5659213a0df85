using System;
using System.Collections.Specialized;
using System.Web;

namespace QuareFen.Monetization.Purchases
{
    /// <summary>
    /// What the in-app cart reports when it ends: it navigates to its completion address (the
    /// configured redirect on the cart's own host) with the outcome in the query: status
    /// "activeSubscription" when the account already has one, else the bought key
    /// (activationKey), the trial's end in Unix seconds (trialEndDate) and the buyer's email.
    /// </summary>
    public class InAppCartCompletion
    {
        private InAppCartCompletion(bool isActiveSubscription, string activationKey, DateTime? trialEndDateUtc, string email)
        {
            IsActiveSubscription = isActiveSubscription;
            ActivationKey = activationKey;
            TrialEndDateUtc = trialEndDateUtc;
            Email = email;
        }

        public bool IsActiveSubscription { get; }

        public string ActivationKey { get; }

        public DateTime? TrialEndDateUtc { get; }

        public string Email { get; }

        /// <summary>
        /// The completion address of a cart opened at cartUri; null when no redirect is configured.
        /// </summary>
        public static Uri AddressFor(Uri cartUri, string cartRedirect) =>
            string.IsNullOrEmpty(cartRedirect) ? null : new Uri(cartUri, cartRedirect);

        /// <summary>
        /// Reads the outcome from the address the cart navigated to; a missing or unreadable value
        /// is left empty.
        /// </summary>
        public static InAppCartCompletion Parse(string url)
        {
            NameValueCollection query = Uri.TryCreate(url, UriKind.Absolute, out Uri uri)
                ? HttpUtility.ParseQueryString(uri.Query)
                : new NameValueCollection();
            DateTime? trialEnd = long.TryParse(query.Get("trialEndDate"), out long seconds)
                ? DateTimeOffset.FromUnixTimeSeconds(seconds).UtcDateTime
                : null;
            return new InAppCartCompletion(
                string.Equals(query.Get("status"), "activeSubscription", StringComparison.OrdinalIgnoreCase),
                query.Get("activationKey"),
                trialEnd,
                query.Get("email") ?? string.Empty);
        }
    }
}
