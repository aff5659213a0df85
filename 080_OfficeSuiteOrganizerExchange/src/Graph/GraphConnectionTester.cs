using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Graph;
using OfficeSuite.Framework;
using OfficeSuite.Mail.AutoConfiguration;
using OfficeSuite.Mail.AutoConfiguration.ConnectionTesting.Clients;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Mail.Core.ConnectionTesting;
using OfficeSuite.Mail.Core.Exceptions;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Protocols.Http.Exceptions;

namespace OfficeSuite.Organizer.Graph;

/// <summary>
/// The wizard's test of a Microsoft 365 (Graph) server: the signed-in user's profile is read with the access token that the
/// sign-in gave (the password of an OAuth login); a refused token is the test's authentication error.
/// </summary>
internal class GraphConnectionTester(ILogger logger, IAutoConfigurationSettings autoConfigurationSettings) : ConnectionTesterBase(logger, autoConfigurationSettings)
{
    protected override IConnectionTestClient CreateConnectionTestClient(string host) => new GraphConnectionTestClient();

    private sealed class GraphConnectionTestClient : IConnectionTestClient
    {
        private string host;

        public System.Net.Security.RemoteCertificateValidationCallback ServerCertificateValidationCallback { get; set; }
        public bool IsConnected => host != null;
        public bool IsAuthenticated { get; private set; }
        public bool IsAuthenticatable => true;

        public Task ConnectAsync(string host, int port = 0, MailSecureSocketOptions options = MailSecureSocketOptions.None, CancellationToken cancellationToken = default)
        {
            this.host = host;
            return Task.CompletedTask;
        }

        public async Task AuthenticateAsync(string username, string password, bool isOauth = false, CancellationToken cancellationToken = default)
        {
            try
            {
                await GraphClient.Create(host, _ => Task.FromResult(password)).Me.GetAsync(cancellationToken: cancellationToken);
                IsAuthenticated = true;
            }
            catch (ConnectionAuthenticationException e)
            {
                throw new AuthenticationFailedException(e.Message, e);
            }
        }

        public void Disconnect(bool quit, CancellationToken cancellationToken = default)
        {
        }

        public void Dispose()
        {
        }
    }
}

/// <summary>
/// The spoolers' sign-in check (their AuthenticateCommand): the account's profile is read with its access token.
/// </summary>
internal class GraphStatelessConnectionTester(GraphServiceClient client) : IStatelessConnectionTester
{
    public Task ConnectAsync(CancellationToken cancellationToken) => client.Me.GetAsync(cancellationToken: cancellationToken);
}
