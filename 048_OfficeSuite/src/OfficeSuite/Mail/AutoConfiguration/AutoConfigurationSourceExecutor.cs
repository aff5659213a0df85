/*
 * Runs a single discovery source for an email address and narrows its candidates to the
 * configurations that actually accept a connection. ExecuteAsync asks the source for candidates.
 * For each requested server type it then tests all candidates of that type concurrently through
 * the shared tester, and keeps the first connectable one in SocketType order. Failures at any step
 * are logged instead of thrown. The cancellation token is checked before discovery and again after
 * testing to set the result flags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.Framework;
using OfficeSuite.Mail.AutoConfiguration.ConnectionTesting;
using OfficeSuite.Mail.AutoConfiguration.Interfaces;
using OfficeSuite.Mail.Common.Enums;

namespace OfficeSuite.Mail.AutoConfiguration;

public class AutoConfigurationSourceExecutor : IAutoConfigurationSourceExecutor
{
    private readonly ILogger logger;
    private readonly IServerConfigurationTester serverConfigurationTester;

    public AutoConfigurationSourceExecutor(ILogger logger, IServerConfigurationTester serverConfigurationTester)
    {
        this.logger = logger;
        this.serverConfigurationTester = serverConfigurationTester;
    }

    /// <summary>
    /// IsSuccessful means the run finished without being cancelled, not that anything connected. A
    /// source whose candidates all fail testing still yields IsSuccessful true with an empty list.
    /// If discovery or testing throws, the exception is logged and the initial false/false result
    /// is kept, even when cancellation also happened.
    /// </summary>
    public async Task<AutoConfigurationExecutionResult> ExecuteAsync(IAutoConfigurationSource autoConfigurationSource, EmailAddress emailAddress,
        IEnumerable<ServerType> serverTypesToDiscover, CancellationToken cancellationToken)
    {
        var result = new AutoConfigurationExecutionResult(false, false);

        if (!cancellationToken.IsCancellationRequested)
        {
            try
            {
                var serverConfigurations = await autoConfigurationSource.DiscoverAsync(emailAddress, cancellationToken);
                var connectableServerConfigurations = await FindConnectableServerConfigurations(serverConfigurations, serverTypesToDiscover, cancellationToken);

                // Read once so that the two flags always disagree. A cancelled run also carries an
                // empty list, because FindConnectableServerConfigurations returns none after
                // cancellation.
                var isCancelled = cancellationToken.IsCancellationRequested;
                result = new AutoConfigurationExecutionResult(!isCancelled, isCancelled, connectableServerConfigurations);
            }
            catch (Exception e)
            {
                logger.LogError(e);
            }

            if (cancellationToken.IsCancellationRequested)
            {
                logger.LogInfo("AutoConfiguration: DiscoverMailServers has been cancelled.");
            }
        }
        else
        {
            // A token already cancelled before discovery reports IsCancelled as true.
            result = new AutoConfigurationExecutionResult(false, true);
        }

        return result;
    }

    /// <summary>
    /// Runs one concurrent search per requested server type. The result has at most one
    /// configuration per listed type, a type listed twice is searched twice, and a cancelled token
    /// gives an empty list.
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
            // Logged exceptions do not stop the result collection below; WhenAll waits for every
            // task first.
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

    private async Task<ServerConfiguration> GetConnectableServerConfiguration(IEnumerable<ServerConfiguration> allServerConfigurations, CancellationToken cancellationToken)
    {
        var tasks = new List<Task<ServerConfiguration>>();

        // This ordering fixes the task order read below, so among connectable candidates the
        // lowest SocketType wins, whichever test finishes first. Empty input yields null.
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
            finalResult = completedServerConfigurations.FirstOrDefault(x => x != null);
        }

        return finalResult;
    }

    /// <summary>
    /// Exceptions from the tester, including cancellation, are logged and count as not connectable.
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
