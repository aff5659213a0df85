/*
 * Keeps the application mode's set of upgradable subscription ids up to date in deployments other
 * than Microsoft Store. Process starts a background fetch and subscribes to mode changes, and each
 * change in the premium or ultimate flag queues a new fetch on the UI dispatcher. The fetch asks
 * the BrivoVia API which subscriptions the current user could upgrade through the provider's
 * upgrade in-app item. It hands the resulting map, or null, to ApplicationMode.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using QuareFen.Windows;
using MiraLor.AppMode;
using MiraLor.BrivoVia;
using OfficeSuite.BrivoVia.Extensions;

namespace PDFEditorApp.InApps;

public class UpgradableSubscriptionIdProcessor
{
    private readonly ApplicationMode applicationMode;
    private readonly IWpfPdfExtraMultiInAppsProvider inAppsProvider;
    private readonly bool isNotMicrosoftStore;

    public UpgradableSubscriptionIdProcessor(ApplicationMode applicationMode, IWpfPdfExtraMultiInAppsProvider inAppsProvider, QuareFen.Windows.IDeploymentContext deploymentContext)
    {
        this.applicationMode = applicationMode;
        this.inAppsProvider = inAppsProvider;

        isNotMicrosoftStore = !deploymentContext.DeploymentType.IsMicrosoftStore();
    }

    public void Process()
    {
        if (isNotMicrosoftStore)
        {
            ProcessAsync().Forget();
            // Removing the handler before adding it keeps repeated Process calls from registering
            // it twice.
            applicationMode.ModeChanged -= OnApplicationModeChanged;
            applicationMode.ModeChanged += OnApplicationModeChanged;
        }
    }

    private void OnApplicationModeChanged(object sender, ApplicationModeChangedEventArgs args)
    {
        if (args.OldMode.IsPremium != args.NewMode.IsPremium ||
            args.OldMode.IsUltimate != args.NewMode.IsUltimate)
        {
            Application.Current.Dispatcher.InvokeAsync(async () => await ProcessAsync());
        }
    }

    private async Task ProcessAsync()
    {
        var upgradableSubscriptionIds = await GetUpgradableSubscriptionIds();
        applicationMode.UpdateUpgradableSubscriptionIds(upgradableSubscriptionIds);
    }

    private async Task<IReadOnlyDictionary<string, IEnumerable<string>>> GetUpgradableSubscriptionIds()
    {
        try
        {
            // Only premium users are queried. The result keeps just the entries that have at least
            // one subscription, keyed as returned and mapped to their subscription ids.
            if (applicationMode.IsPremium)
            {
                return (await BrivoVia.Instance.Api.CanOfferPricingPlans(BrivoVia.Instance.User.Account, BrivoVia.Instance.User.Token, new[] { inAppsProvider.InAppForSubscriptionUpgrade }, CancellationToken.None))
                    .Where(x => x.Value.Subscriptions.Any())
                    .ToDictionary(x => x.Key, status => status.Value.Subscriptions.Select(x => x.Id));

            }
        }
        catch
        {
            // ignored
        }

        // Reached for non-premium users and whenever the call throws, so
        // UpdateUpgradableSubscriptionIds then receives null.
        return null;
    }
}
