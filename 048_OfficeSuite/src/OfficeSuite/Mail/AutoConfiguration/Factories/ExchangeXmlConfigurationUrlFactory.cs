/*
 * Hands back the same configuration URL given at construction for every request, ignoring the
 * domain and the cancellation token, so the result is fixed when the object is built.
 */
using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.Mail.AutoConfiguration.Interfaces;
using OfficeSuite.Mail.AutoConfiguration.Sources;

namespace OfficeSuite.Mail.AutoConfiguration.Factories;

internal class ExchangeXmlConfigurationUrlFactory : IExchangeXmlConfigurationUrlFactory
{
    private readonly IServerConfigurationUrl serverConfigurationUrl;
    public ExchangeXmlConfigurationUrlFactory(IServerConfigurationUrl serverConfigurationUrl)
    {
        this.serverConfigurationUrl = serverConfigurationUrl;
    }

    public Task<IServerConfigurationUrl> GetConfigurationUrlAsync(string domain, CancellationToken cancellationToken)
    {
        // Task.FromResult completes synchronously; no I/O happens.
        return Task.FromResult(serverConfigurationUrl);
    }
}
