/*
 * Produces review invitation links for the ReviewProvider exposed by Provider.
 * GetInvitationLinkAsync returns a link string for an account, token and redirect URL, and can be
 * cancelled.
 */
using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.TagManager.RateUs;

namespace MiraLor.Controls.Dialogs.RateUs
{
    public interface IReviewInvitationLinkProvider
    {
        ReviewProvider Provider { get; }

        Task<string> GetInvitationLinkAsync(
            string account,
            string token,
            string redirectUrl,
            CancellationToken cancellationToken);
    }
}
