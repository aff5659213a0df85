/*
 * Turns a mail domain into an Exchange configuration URL built from its most preferred MX host,
 * looking the records up in DNS through a client made by the injected factory on each request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DnsClient;
using OfficeSuite.Mail.AutoConfiguration.Interfaces;
using OfficeSuite.Mail.AutoConfiguration.Sources;

namespace OfficeSuite.Mail.AutoConfiguration.Factories;

internal class ExchangeMxRecordXmlConfigurationUrlFactory : IExchangeXmlConfigurationUrlFactory
{
    private readonly Func<ILookupClient> lookupClientFactory;
    public ExchangeMxRecordXmlConfigurationUrlFactory(Func<ILookupClient> lookupClientFactory)
    {
        this.lookupClientFactory = lookupClientFactory;
    }

    public async Task<IServerConfigurationUrl> GetConfigurationUrlAsync(string domain, CancellationToken cancellationToken)
    {
        IServerConfigurationUrl? serverConfigurationUrl = null;

        var mxRecords = await GetMxRecordsAsync(domain, cancellationToken);

        // Records arrive sorted by ascending Preference, so the first is the most preferred; with
        // no MX answer the null set above is what gets returned.
        if (mxRecords.FirstOrDefault() is { } record)
        {
            /// <summary>
            /// DNS names end in a root dot: an exchange of "mx1.example.com." becomes
            /// "mx1.example.com" before the URL is built.
            /// </summary>
            var mxRecordValue = record.Exchange.Value.TrimEnd('.');
            serverConfigurationUrl = new ExchangeMxRecordXmlConfigurationUrl(mxRecordValue);
        }

        return serverConfigurationUrl;
    }

    private async Task<IEnumerable<DnsClient.Protocol.MxRecord>> GetMxRecordsAsync(string domain, CancellationToken cancellationToken)
    {
        var lookupClient = lookupClientFactory();

        // DNS errors and cancellation are not caught here and reach the caller of
        // GetConfigurationUrlAsync.
        var mxResults = await lookupClient.QueryAsync(domain, QueryType.MX, QueryClass.IN, cancellationToken);

        var records = mxResults.Answers.MxRecords().OrderBy(x => x.Preference);

        return records;
    }
}
