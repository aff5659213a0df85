using OfficeSuite.BrivoVia.Contracts;
using OfficeSuite.TagManager.RateUs;
using System;
using System.Threading;
using System.Threading.Tasks;
using QuareFen.BrivoVia;

namespace MiraLor.Controls.Dialogs.RateUs;

/// <summary>
/// Implementation of <see cref="IReviewInvitationLinkProvider"/> for G2.
/// </summary>
/// <param name="brivoViaService">An instance of <see cref="IBrivoViaService"/>.</param>
public sealed class G2ReviewInvitationLinkProvider(IBrivoViaService brivoViaService) : IReviewInvitationLinkProvider
{
    private readonly IBrivoViaService brivoViaService = brivoViaService ?? throw new ArgumentNullException(nameof(brivoViaService));

    /// <summary>
    /// Gets the provider type, which is G2.
    /// </summary>
    public ReviewProvider Provider => ReviewProvider.G2;

    /// <inheritdoc />
    public async Task<string?> GetInvitationLinkAsync(string account, string token, string redirectUrl, CancellationToken cancellationToken)
    {
        // The provider name sent to the API is the fixed string "g2", matching the G2 Provider
        // value.
        var response = await brivoViaService.Api.GenerateReviewLink(account, token, "g2", redirectUrl, cancellationToken);

        // Returns null when the API gives no response, so callers must handle a missing link.
        return response?.Url;
    }
}
