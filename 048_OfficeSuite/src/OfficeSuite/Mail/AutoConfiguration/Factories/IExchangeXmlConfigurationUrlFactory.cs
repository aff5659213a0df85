/*
 * Contract that asynchronously produces the configuration URL source for a given domain.
 */
using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.Mail.AutoConfiguration.Interfaces;

namespace OfficeSuite.Mail.AutoConfiguration.Factories;

internal interface IExchangeXmlConfigurationUrlFactory
{
    Task<IServerConfigurationUrl> GetConfigurationUrlAsync(string domain, CancellationToken cancellationToken);
}
