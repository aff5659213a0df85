/*
 * Builds candidate server configurations from a domain's MX records. After a DNS MX query, every
 * mail exchanger host is paired with every known server type, socket type and port taken from
 * StaticData. Any failure is logged at info level and yields an empty list.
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
using DnsClient.Protocol;

namespace OfficeSuite.Mail.AutoConfiguration.Sources;

internal class MxRecordAutoConfigurationSource : IAutoConfigurationSource
{
    private readonly ILogger logger;
    private readonly Func<ILookupClient> lookupClientFactory;

    public MxRecordAutoConfigurationSource(ILogger logger, Func<ILookupClient> lookupClientFactory)
    {
        this.logger = logger;
        this.lookupClientFactory = lookupClientFactory;
    }

    public async Task<IEnumerable<ServerConfiguration>> DiscoverAsync(EmailAddress email, CancellationToken cancellationToken)
    {
        var serverConfigs = new List<ServerConfiguration>();

        // The ordered query is lazy and is first enumerated inside CreateServerConfigurations, and
        // AddRange only receives a fully built list, so any failure leaves serverConfigs empty
        // rather than partial.
        try
        {
            var mxRecords = await GetMxRecordsAsync(email.Domain, cancellationToken);
            
            serverConfigs.AddRange(CreateServerConfigurations(mxRecords));
        }
        catch(Exception ex)
        {
            // Cancellation lands here too, so a cancelled discovery returns an empty list instead
            // of throwing.
            logger.LogInfo($"{nameof(MxRecordAutoConfigurationSource)}.{nameof(DiscoverAsync)}: {ex.Message}");
        }

        return serverConfigs;
    }

    /// <summary>
    /// Output size is hosts × types × ports. With one MX host and one server type whose ports map
    /// SSL to {993} and STARTTLS to {143}, the result is two configurations, both naming the same
    /// trimmed host.
    /// </summary>
    private IEnumerable<ServerConfiguration> CreateServerConfigurations(IEnumerable<MxRecord> mxRecords)
    {
        var result = new List<ServerConfiguration>();

        foreach (var mxRecord in mxRecords)
        {
            foreach (var serverType in StaticData.KnownServerTypes)
            {
                foreach(var portPair in StaticData.KnownPorts[serverType])
                {
                    var socketType = portPair.Key;
                    foreach (var port in portPair.Value)
                    {
                        // The trailing root dot is removed, so "mx.example.com." yields the host
                        // "mx.example.com".
                        result.Add(new ServerConfiguration(serverType, mxRecord.Exchange.Value.TrimEnd('.'), port, socketType));
                    }
                }
            }
        }

        return result;
    }

    private async Task<IEnumerable<DnsClient.Protocol.MxRecord>> GetMxRecordsAsync(string domain, CancellationToken cancellationToken)
    {
        var lookupClient = lookupClientFactory();

        var mxResults = await lookupClient.QueryAsync(domain, QueryType.MX, QueryClass.IN, cancellationToken);

        // Ascending Preference puts the most preferred exchanger first, so its candidates lead the
        // result.
        var records = mxResults.Answers.MxRecords().OrderBy(x => x.Preference);

        return records;
    }
}
