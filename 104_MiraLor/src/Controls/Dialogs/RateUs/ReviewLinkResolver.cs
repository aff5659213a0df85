using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.TagManager.RateUs;
using QuareFen.BrivoVia;

namespace MiraLor.Controls.Dialogs.RateUs;

/// <summary>
/// The page that a positive rating opens: for a signed-in account the invitation link of the configured review
/// provider (which returns the user to the fallback page), else, or when the link cannot be had, the fallback page.
/// </summary>
public sealed class ReviewLinkResolver
{
    private readonly IReadOnlyList<IReviewInvitationLinkProvider> linkProviders;
    private readonly IBrivoViaService brivoViaService;

    public ReviewLinkResolver(IEnumerable<IReviewInvitationLinkProvider> linkProviders, IBrivoViaService brivoViaService)
    {
        this.linkProviders = linkProviders?.ToList() ?? throw new ArgumentNullException(nameof(linkProviders));
        this.brivoViaService = brivoViaService ?? throw new ArgumentNullException(nameof(brivoViaService));
    }

    public async Task<string> ResolveForCurrentAccountAsync(ReviewProvider provider, string fallbackUrl, CancellationToken cancellationToken)
    {
        var user = ((IUserProvider)brivoViaService).User;
        var linkProvider = linkProviders.FirstOrDefault(p => p.Provider == provider);
        if (linkProvider == null || user == null || !user.IsLogged || string.IsNullOrWhiteSpace(user.Account))
        {
            return fallbackUrl;
        }

        try
        {
            var link = await linkProvider.GetInvitationLinkAsync(user.Account, user.Token, fallbackUrl, cancellationToken);
            return string.IsNullOrWhiteSpace(link) ? fallbackUrl : link;
        }
        catch (Exception) when (!cancellationToken.IsCancellationRequested)
        {
            return fallbackUrl;
        }
    }
}
