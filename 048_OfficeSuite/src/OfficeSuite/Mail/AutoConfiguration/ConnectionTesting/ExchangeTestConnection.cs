/*
 * Reports every connection test as successful without contacting any server: the constructor keeps
 * none of its arguments, and TryConnect ignores both the configuration and the cancellation token.
 */
using System.Threading;
using System.Threading.Tasks;
using MailKit.Net.Imap;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Framework;

namespace OfficeSuite.Mail.AutoConfiguration.ConnectionTesting;

internal class ExchangeTestConnection : ITestConnection
{
    public ExchangeTestConnection(ILogger logger, IProtocolLoggerFactory protocolLoggerFactory, IAutoConfigurationSettings autoConfigurationSettings)
    { }

    public Task<bool> TryConnect(ServerConfiguration serverConfiguration, CancellationToken cancellationToken)
    {
        return Task.FromResult(true);
    }
}
