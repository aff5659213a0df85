/*
 * Routes a connection test to the tester matching the configuration's server type and passes back
 * its true-or-false verdict unchanged. Exceptions from the factory or the tester are not caught
 * here.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using MailKit.Net.Imap;
using DnsClient;
using DnsClient.Protocol;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Mail.AutoConfiguration.Interfaces;

namespace OfficeSuite.Mail.AutoConfiguration.ConnectionTesting;

internal class ServerConfigurationTester : IServerConfigurationTester
{
    private readonly Func<ServerType, ITestConnection> testConnectionFactory;

    public ServerConfigurationTester(Func<ServerType, ITestConnection> testConnectionFactory)
    {
        this.testConnectionFactory = testConnectionFactory;
    }  

    public async Task<bool> TestConnect(ServerConfiguration serverConfiguration, CancellationToken cancellationToken)
    {
        // A tester is requested on every call, so any choice or reuse of instances rests with the
        // injected factory.
        var testConnection = testConnectionFactory(serverConfiguration.ServerType);

        var result = await testConnection.TryConnect(serverConfiguration, cancellationToken);

        return result;
    }
}
