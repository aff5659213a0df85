/*
 * Tracks review state per account and provider. CheckAsync returns a ReviewStatusSnapshot for a
 * provider, and IsCurrentAccount and CurrentAccountId identify the active account.
 * IsReviewCompleted and RecordReviewCompleted read and record completion, keyed by account id and
 * provider.
 */
using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.TagManager.RateUs;

namespace MiraLor.Controls.Dialogs.RateUs
{
    public interface IReviewStatusService
    {
        Task<ReviewStatusSnapshot> CheckAsync(ReviewProvider provider, CancellationToken cancellationToken);

        bool IsCurrentAccount(string accountId);

        string CurrentAccountId { get; }

        bool IsReviewCompleted(string accountId, ReviewProvider provider);

        void RecordReviewCompleted(string accountId, ReviewProvider provider);
    }
}
