using System;
using System.Threading;
using System.Threading.Tasks;
using MiraLor.TagManager.Providers.RateUs;
using OfficeSuite.TagManager.RateUs;
using QuareFen.BrivoVia;
using QuareFen.Platform;
using QuareFen.Windows;

namespace MiraLor.Controls.Dialogs.RateUs;

/// <summary>
/// Routes the rate-us answers by where the app was installed from: a store install follows the store's rating
/// configuration and has no review status to check; any other install sends a positive answer to the configured review
/// site, through the invitation link of the account whose review status was checked.
/// </summary>
public sealed class RateUsDestinationRouter : IRateUsDestinationRouter
{
    private readonly IDeploymentContext deploymentContext;
    private readonly IBrivoViaService brivoViaService;
    private readonly ReviewLinkResolver reviewLinkResolver;
    private readonly IStoreRateUsConfigurationProvider storeRateUsConfigurationProvider;

    public RateUsDestinationRouter(IDeploymentContext deploymentContext, IBrivoViaService brivoViaService,
        ReviewLinkResolver reviewLinkResolver, IStoreRateUsConfigurationProvider storeRateUsConfigurationProvider)
    {
        this.deploymentContext = deploymentContext ?? throw new ArgumentNullException(nameof(deploymentContext));
        this.brivoViaService = brivoViaService ?? throw new ArgumentNullException(nameof(brivoViaService));
        this.reviewLinkResolver = reviewLinkResolver ?? throw new ArgumentNullException(nameof(reviewLinkResolver));
        this.storeRateUsConfigurationProvider = storeRateUsConfigurationProvider ?? throw new ArgumentNullException(nameof(storeRateUsConfigurationProvider));
    }

    private bool IsStoreInstall => deploymentContext.DeploymentType == DeploymentType.MicrosoftStore;

    public bool CanAutomaticallyPrompt() => !IsStoreInstall || storeRateUsConfigurationProvider.GetStoreRateUsConfig().IsEnabled;

    public bool ShouldCheckReviewStatus => !IsStoreInstall;

    public string GetNegativeDestination(RateUsConfiguration configuration, string languageCode)
    {
        if (IsStoreInstall)
        {
            return configuration.HasChannelSpecificRateUsNegativeUrlUwp
                ? configuration.RateUsNegativeUrlUwp
                : storeRateUsConfigurationProvider.GetStoreRateUsConfig().RateUsNegativeUrl;
        }

        return string.IsNullOrEmpty(configuration.RateUsNegativeUrlWpf) ? configuration.RateUsNegativeUrl : configuration.RateUsNegativeUrlWpf;
    }

    /// <summary>
    /// Another account than the approved one (the user switched or signed out meanwhile) gets the anonymous page.
    /// </summary>
    public async Task<string> ResolvePositiveAsync(RateUsConfiguration configuration, string approvedAccountId, CancellationToken cancellationToken)
    {
        var anonymousUrl = IsStoreInstall ? configuration.RateUsPositiveAnonymousUrl : configuration.RateUsPositiveAnonymousUrlWpf;
        var user = ((IUserProvider)brivoViaService).User;
        if (IsStoreInstall || approvedAccountId == null || user?.Account != approvedAccountId)
        {
            return anonymousUrl;
        }

        return await reviewLinkResolver.ResolveForCurrentAccountAsync(configuration.ReviewProvider, anonymousUrl, cancellationToken);
    }
}
