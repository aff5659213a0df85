/*
 * Builds the ordered list of discovery sources used for mail account auto-configuration, and holds
 * helpers that test candidate server configurations to see which ones connect. GetSources combines
 * the injected single sources with sources made by two factories: one Exchange XML source per
 * injected URL factory, and one source per entry in a fixed array of three configuration URLs. The
 * helpers run connection tests concurrently through the shared tester, first per server type and
 * then per candidate. They log failures instead of throwing them, and they return nothing once the
 * token is cancelled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.Framework;
using OfficeSuite.Mail.AutoConfiguration.ConnectionTesting;
using OfficeSuite.Mail.AutoConfiguration.Factories;
using OfficeSuite.Mail.AutoConfiguration.Interfaces;
using OfficeSuite.Mail.Common.Enums;

namespace OfficeSuite.Mail.AutoConfiguration;

internal class AutoConfiguration : IAutoConfiguration
{
    private readonly ILogger logger;
    private readonly IServerConfigurationTester serverConfigurationTester;
    private readonly Func<IServerConfigurationUrl, IIspdbAutoConfigurationSource> ispdbSourceFactory;

    private readonly IAutoConfigurationSource mxRecordSource;
    private readonly IAutoConfigurationSource srvRecordSource;
    private readonly IAutoConfigurationSource heuristicSource;
    private readonly IAutoConfigurationSource exchangeOffice365Source;
    private readonly IAutoConfigurationSource graphOffice365Source;
    private readonly Func<IExchangeXmlConfigurationUrlFactory, IExchangeXmlAutoConfigurationSource> exchangeXmlSourceFactory;
    private readonly IEnumerable<IExchangeXmlConfigurationUrlFactory> exchangeXmlConfigurationUrlFactories;

    /// <summary>
    /// A fixed set of three configuration URL kinds. GetSources turns each one into its own source
    /// through ispdbSourceFactory, in this order.
    /// </summary>
    private readonly IServerConfigurationUrl[] serverConfigurationUrls =
    [
        new CompanyConfigurationUrl(),
        new IspConfigurationUrl(),
        new IspdbConfigurationUrl(),
    ];

    public AutoConfiguration(
        ILogger logger,
        IServerConfigurationTester serverConfigurationTester,
        Func<IServerConfigurationUrl, IIspdbAutoConfigurationSource> ispdbSourceFactory,
        IAutoConfigurationSource mxRecordSource,
        IAutoConfigurationSource srvRecordSource,
        IAutoConfigurationSource heuristicSource,
        IAutoConfigurationSource exchangeOffice365Source,
        IAutoConfigurationSource graphOffice365Source,
        Func<IExchangeXmlConfigurationUrlFactory, IExchangeXmlAutoConfigurationSource> exchangeXmlSourceFactory,
        IEnumerable<IExchangeXmlConfigurationUrlFactory> exchangeXmlConfigurationUrlFactories)
    {
        this.logger = logger;
        this.serverConfigurationTester = serverConfigurationTester;
        this.ispdbSourceFactory = ispdbSourceFactory;

        this.mxRecordSource = mxRecordSource;
        this.srvRecordSource = srvRecordSource;
        this.heuristicSource = heuristicSource;
        this.exchangeOffice365Source = exchangeOffice365Source;
        this.graphOffice365Source = graphOffice365Source;
        this.exchangeXmlSourceFactory = exchangeXmlSourceFactory;
        this.exchangeXmlConfigurationUrlFactories = exchangeXmlConfigurationUrlFactories;
    }

    /// <summary>
    /// Builds a new list, and calls both factories again, on every call. The order is: the two
    /// Office 365 sources, then the Exchange XML sources in the enumeration order of the URL
    /// factories, then the three configuration-URL sources, then SRV, MX and heuristic. Example:
    /// with two URL factories the list holds 2 + 2 + 3 + 3 = 10 sources.
    /// </summary>
    public IReadOnlyList<IAutoConfigurationSource> GetSources()
    {
        var sources = new List<IAutoConfigurationSource>();

        sources.Add(exchangeOffice365Source);
        sources.Add(graphOffice365Source);

        // The enumerable is enumerated again on every GetSources call. An empty one adds no
        // Exchange XML sources.
        foreach (var exchangeXmlConfigurationUrlFactory in exchangeXmlConfigurationUrlFactories)
        {
            sources.Add(exchangeXmlSourceFactory(exchangeXmlConfigurationUrlFactory));
        }

        foreach (var serverConfigurationUrl in serverConfigurationUrls)
        {
            var autoConfigurationSource = ispdbSourceFactory(serverConfigurationUrl);
            sources.Add(autoConfigurationSource);
        }

        sources.Add(srvRecordSource);
        sources.Add(mxRecordSource);
        sources.Add(heuristicSource);

        return sources;
    }

    /// <summary>
    /// Starts one search per requested server type so that the searches run together, and each
    /// search sees only candidates of its own type. The result holds at most one configuration per
    /// entry of serverTypesToDiscover. Types with no connectable candidate are left out, and a type
    /// listed twice is searched twice. A cancelled token yields an empty list even if some searches
    /// found servers.
    /// </summary>
    private async Task<IReadOnlyList<ServerConfiguration>> FindConnectableServerConfigurations(
        IEnumerable<ServerConfiguration> serverConfigurations,
        IEnumerable<ServerType> serverTypesToDiscover,
        CancellationToken cancellationToken)
    {
        var tasks = new List<Task<ServerConfiguration>>();

        foreach (var serverType in serverTypesToDiscover)
        {
            tasks.Add(GetConnectableServerConfiguration(serverConfigurations.Where(config => config.ServerType == serverType), cancellationToken));
        }

        try
        {
            // Exceptions from the searches are logged here. WhenAll still waits for every task, so
            // the loop below reads finished tasks.
            await Task.WhenAll(tasks);
        }
        catch (Exception e)
        {
            logger.LogError(e);
        }

        var result = new List<ServerConfiguration>();

        if (!cancellationToken.IsCancellationRequested)
        {
            foreach (var task in tasks.Where(t => t.IsCompleted))
            {
                var completedServerConfiguration = task.GetAwaiter().GetResult();

                if (completedServerConfiguration != null)
                {
                    result.Add(completedServerConfiguration);
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Tests every candidate at once on the thread pool, then returns the first connectable one in
    /// ascending SocketType order, not the first one to finish. Example: if candidates with a lower
    /// and a higher SocketType both connect, the lower one is returned even if the higher one
    /// answers sooner. Empty input, or no connectable candidate, gives null.
    /// </summary>
    private async Task<ServerConfiguration> GetConnectableServerConfiguration(IEnumerable<ServerConfiguration> allServerConfigurations, CancellationToken cancellationToken)
    {
        var tasks = new List<Task<ServerConfiguration>>();

        foreach (var serverConfiguration in allServerConfigurations.OrderBy(config => config.SocketType))
        {
            tasks.Add(Task.Run(async () =>
            {
                ServerConfiguration result = null;

                if (await IsConnectableServerConfiguration(serverConfiguration, cancellationToken))
                {
                    result = serverConfiguration;
                }

                return result;
            }));
        }

        try
        {
            await Task.WhenAll(tasks);
        }
        catch (Exception e)
        {
            logger.LogError(e);
        }

        ServerConfiguration finalResult = null;

        if (!cancellationToken.IsCancellationRequested)
        {
            var completedServerConfigurations = tasks.Where(t => t.IsCompleted).Select(t => t.GetAwaiter().GetResult());
            // The tasks list keeps the OrderBy order, so FirstOrDefault picks by SocketType rank.
            finalResult = completedServerConfigurations.FirstOrDefault(x => x != null);
        }

        return finalResult;
    }

    /// <summary>
    /// Any exception from the tester, including one caused by cancellation, is logged and treated
    /// as not connectable, so callers never see it.
    /// </summary>
    private async Task<bool> IsConnectableServerConfiguration(ServerConfiguration serverConfiguration, CancellationToken cancellationToken)
    {
        var result = false;

        try
        {
            result = await serverConfigurationTester.TestConnect(serverConfiguration, cancellationToken);
        }
        catch (Exception e)
        {
            logger.LogError(e);
        }

        return result;
    }
}
