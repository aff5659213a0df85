/*
 * Discovers server configurations from DNS SRV records. One lookup per known service and socket
 * pairing runs in parallel. Each target found becomes a configuration that carries the pairing's
 * server type and socket type plus the record's host and port. Results are merged in the fixed
 * order of the known list. A failed lookup leaves its pairing empty, and outer failures are logged
 * so the method returns whatever was gathered.
 */
using System;
using System.Linq;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Threading;
using DnsClient;
using OfficeSuite.Framework;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Mail.AutoConfiguration.Interfaces;

namespace OfficeSuite.Mail.AutoConfiguration.Sources;

internal class SrvRecordAutoConfigurationSource : IAutoConfigurationSource
{
    private readonly ILogger logger;
    private readonly Func<ILookupClient> lookupClientFactory;
    /// <summary>
    /// The order of this list sets the output order. The imaps, pop3s and submission services
    /// appear more than once, so each host they return is emitted once per socket type: one imaps
    /// target gives both an SSL and a STARTTLS configuration.
    /// </summary>
    private readonly IReadOnlyList<SrvConfiguration> knownSrvConfigurations = new List<SrvConfiguration>()
    {
        new SrvConfiguration(ServerType.Imap, "imap", SocketType.Plain),
        new SrvConfiguration(ServerType.Imap, "imaps", SocketType.SSL),
        new SrvConfiguration(ServerType.Imap, "imaps", SocketType.STARTTLS),
        new SrvConfiguration(ServerType.Pop3, "pop3", SocketType.Plain),
        new SrvConfiguration(ServerType.Pop3, "pop3s", SocketType.SSL),
        new SrvConfiguration(ServerType.Pop3, "pop3s", SocketType.STARTTLS),
        new SrvConfiguration(ServerType.Smtp, "submission", SocketType.SSL),
        new SrvConfiguration(ServerType.Smtp, "submission", SocketType.STARTTLS),
        new SrvConfiguration(ServerType.Smtp, "submission", SocketType.Plain)
    };

    public SrvRecordAutoConfigurationSource(ILogger logger, Func<ILookupClient> lookupClientFactory)
    {
        this.logger = logger;
        this.lookupClientFactory = lookupClientFactory;
    }

    public async Task<IEnumerable<ServerConfiguration>> DiscoverAsync(EmailAddress email, CancellationToken cancellationToken)
    {
        var results = new List<ServerConfiguration>();

        try
        {
            var srvhostEntriesTasks = new List<Task<IEnumerable<ServerConfiguration>>>();

            foreach(var srvConfig in knownSrvConfigurations)
            {
                // Each lookup starts on the thread pool without the cancellation token, so all
                // nine queries run to completion even when cancellation is requested.
                srvhostEntriesTasks.Add(
                    Task.Run(async () =>
                    {
                        var hostEntries = await TryGetSrvHostEntries(email.Domain, srvConfig.Service);

                        return CreateServerConfigurations(srvConfig, hostEntries);
                    }));
            }

            try
            {
                // TryGetSrvHostEntries swallows its own DNS errors, so a fault here would come
                // from building configurations; it is logged and the tasks are still read below.
                await Task.WhenAll(srvhostEntriesTasks);
            }
            catch(Exception ex)
            {
                logger.LogError(ex);
            }
            
            // The token is checked only after every lookup has finished; when cancellation was
            // requested, the gathered results are dropped and an empty list comes back, without an
            // exception.
            if (!cancellationToken.IsCancellationRequested)
            {
                // GetResult reads each finished task's list; if one had faulted, its exception is
                // rethrown here and handled by the outer catch.
                var serverConfigs = srvhostEntriesTasks
                .Where(t => t.IsCompleted)
                .Select(t => t.GetAwaiter().GetResult())
                .Where(x => x != null);

                foreach (var serverConfig in serverConfigs)
                {
                    results.AddRange(serverConfig);
                }
            }
        }
        catch(Exception ex)
        {
            logger.LogInfo($"{nameof(SrvRecordAutoConfigurationSource)}.{nameof(DiscoverAsync)}: {ex.Message}");
        }

        return results;
    }

    private IEnumerable<ServerConfiguration> CreateServerConfigurations(SrvConfiguration srvConfiguration, IEnumerable<ServiceHostEntry> srvHostEntries)
    {
        var result = new List<ServerConfiguration>();

        foreach (var srvHostEntry in srvHostEntries)
        {
            result.Add(new ServerConfiguration(srvConfiguration.ServerType, srvHostEntry.HostName.TrimEnd('.'), srvHostEntry.Port, srvConfiguration.SocketType));
        }

        return result;
    }

    /// <summary>
    /// Resolution errors are swallowed and yield an empty sequence for that service.
    /// </summary>
    private async Task<IEnumerable<ServiceHostEntry>> TryGetSrvHostEntries(string domain, string service)
    {
        List<ServiceHostEntry> results = new List<ServiceHostEntry>();

        try
        {
            // DnsClient's ResolveServiceAsync queries the _service._tcp name under the domain, for
            // example _imaps._tcp.example.com.
            var server = await lookupClientFactory().ResolveServiceAsync(domain, service);

            foreach (var entry in server)
            {
                // An SRV target of "." means the service is explicitly not offered at that domain,
                // so it is skipped.
                if (entry.HostName == ".")
                {
                    continue;
                }

                results.Add(entry);
            }
        }
        catch (Exception) { }

        // Lower Priority sorts first, and among equal priorities the heavier Weight comes first:
        // entries with (priority, weight) of (10,5) and (0,1) come out as (0,1) then (10,5).
        return results.OrderBy(x => x.Priority).ThenByDescending(x => x.Weight);
    }

    /// <summary>
    /// Immutable pairing of a server type, the SRV service name to query, and the socket type
    /// assumed for its hosts.
    /// </summary>
    private class SrvConfiguration
    {
        public SrvConfiguration(ServerType serverType, string service, SocketType socketType)
        {
            this.ServerType = serverType;
            this.Service = service;
            this.SocketType = socketType;
        }

        public ServerType ServerType { get; }
        public string Service { get; }
        public SocketType SocketType { get; }
    }
}
