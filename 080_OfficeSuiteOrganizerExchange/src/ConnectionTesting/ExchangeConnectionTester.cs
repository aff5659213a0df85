/*
 * Plugs Exchange into the shared connection testing flow. ConnectionTesterBase drives the test,
 * and this class only supplies the client for a host through an injected factory.
 */
using OfficeSuite.Framework;
using OfficeSuite.Mail.AutoConfiguration;
using OfficeSuite.Mail.AutoConfiguration.ConnectionTesting.Clients;
using OfficeSuite.Mail.Core.ConnectionTesting;

namespace OfficeSuite.Organizer.Exchange.ConnectionTesting;

internal class ExchangeConnectionTester : ConnectionTesterBase
{

    // Private members
    private readonly Func<string, IExchangeConnectionTestClient> exchangeConnectionTestClientFactory;

    public ExchangeConnectionTester(ILogger logger, Func<string, IExchangeConnectionTestClient> exchangeConnectionTestClientFactory, IAutoConfigurationSettings autoConfigurationSettings) : base(logger, autoConfigurationSettings)
    {
        this.exchangeConnectionTestClientFactory = exchangeConnectionTestClientFactory;
    }

    // ConnectionTesterBase implementations
    protected override IConnectionTestClient CreateConnectionTestClient(string host)
    {
        // The client comes from the injected factory on each call, and whether clients are reused
        // is left to that factory.
        return exchangeConnectionTestClientFactory(host);
    }
}
