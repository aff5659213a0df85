/*
 * Routes rate-us outcomes. CanAutomaticallyPrompt gates automatic prompting, and
 * ShouldCheckReviewStatus says whether to check review status. GetNegativeDestination picks a
 * destination string synchronously from configuration and a language code. ResolvePositiveAsync
 * resolves the positive destination asynchronously for an approved account id and can be
 * cancelled.
 */
using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.TagManager.RateUs;

namespace MiraLor.Controls.Dialogs.RateUs
{
    public interface IRateUsDestinationRouter
    {
        bool CanAutomaticallyPrompt();

        bool ShouldCheckReviewStatus { get; }

        string GetNegativeDestination(
            RateUsConfiguration configuration,
            string languageCode);

        Task<string> ResolvePositiveAsync(
            RateUsConfiguration configuration,
            string approvedAccountId,
            CancellationToken cancellationToken);
    }
}
