using System.Threading;
using System.Threading.Tasks;
using MiraLor.Controls.Dialogs.RateUs;
using OfficeSuite.TagManager.RateUs;

namespace MiraLor.BrivoVia
{
    /// <summary>
    /// The signed-in account's review invitation link, as the editor's rate-us prompt asks for it.
    /// </summary>
    public static class BrivoViaReviewLinks
    {
        /// <summary>
        /// The account's Trustpilot invitation link; null when no user is signed in or the account
        /// service gives no link.
        /// </summary>
        public static Task<string> GetTrustpilotReviewInvitationLink(this BrivoVia brivoVia)
        {
            var resolver = new ReviewLinkResolver(new[] { new TrustpilotReviewInvitationLinkProvider(brivoVia) }, brivoVia);
            return resolver.ResolveForCurrentAccountAsync(ReviewProvider.Trustpilot, null, CancellationToken.None);
        }
    }
}
