/*
 * Defines what a connection test needs from a mail protocol client: connecting with a chosen
 * socket security mode, optional authentication, disconnecting, and reading connection and
 * authentication state. Implementations also expose a server certificate validation callback and
 * say whether the server can be authenticated against.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using MailKit.Security;

using Net = System.Net;

namespace OfficeSuite.Mail.AutoConfiguration.ConnectionTesting.Clients;

public interface IConnectionTestClient : IDisposable
{
    Net.Security.RemoteCertificateValidationCallback ServerCertificateValidationCallback { get; set; }

    bool IsConnected { get; }
    bool IsAuthenticated { get; }

    bool IsAuthenticatable { get; }

    Task ConnectAsync(
        string host,
        int port = 0,
        Common.Enums.MailSecureSocketOptions options = Common.Enums.MailSecureSocketOptions.StartTlsWhenAvailable,
        CancellationToken cancellationToken = default);

    Task AuthenticateAsync(
        string username,
        string password,
        bool isOauth = false,
        CancellationToken cancellationToken = default);

    void Disconnect(bool quit, CancellationToken cancellationToken = default);
}
