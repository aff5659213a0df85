using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using MailKit;
using MailKit.Security;
using OfficeSuite.Framework;
using OfficeSuite.Mail.Common.DataTransfer;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Mail.Core.Interfaces;

namespace OfficeSuite.Mail.Core;

/// <summary>
/// Tests a server of the account settings page or the wizard with a fresh MailKit client of the
/// protocol: connects (and signs in) with the settings given, then disconnects. A certificate the
/// system does not trust fails the test and is handed back, unless it is among the ignored ones.
/// </summary>
public abstract class MailServiceConnectionTester<TClient> : IConnectionTester
    where TClient : MailService, new()
{
    private readonly ILogger logger;

    protected MailServiceConnectionTester(ILogger logger)
    {
        this.logger = logger;
    }

    public Task<ConnectionTestResult> TestConnectAsync(MailConnectionSettings connSettings, IEnumerable<string> ignoredCertificates, CancellationToken cancellationToken)
    {
        return TestAsync(connSettings, null, ignoredCertificates, cancellationToken);
    }

    public Task<ConnectionTestResult> TestAuthenticateAsync(MailConnectionSettings connSettings, string username, string password, IEnumerable<string> ignoredCertificates, CancellationToken cancellationToken)
    {
        return TestAsync(connSettings, new NetworkCredential(username, password), ignoredCertificates, cancellationToken);
    }

    private async Task<ConnectionTestResult> TestAsync(MailConnectionSettings connSettings, NetworkCredential credentials, IEnumerable<string> ignoredCertificates, CancellationToken cancellationToken)
    {
        var certificateValidator = new CertificateValidator(ignoredCertificates ?? Array.Empty<string>());
        var serverSettings = connSettings.ServerSettings;

        using (var client = new TClient())
        {
            try
            {
                client.ServerCertificateValidationCallback = certificateValidator.ServerCertificateValidationCallback;
                await client.ConnectAsync(serverSettings.ServerAddress, serverSettings.ServerPort, serverSettings.SocketOptions.ToSecureSocketOptions(), cancellationToken);

                if (credentials != null)
                {
                    // With OAuth the password carries the access token.
                    if (connSettings.SupportsOAuth)
                    {
                        await client.AuthenticateAsync(new SaslMechanismOAuth2(credentials), cancellationToken);
                    }
                    else
                    {
                        await client.AuthenticateAsync(credentials, cancellationToken);
                    }
                }

                await client.DisconnectAsync(true, cancellationToken);
                return ConnectionTestResult.CreateSuccessful();
            }
            catch (OperationCanceledException)
            {
                return ConnectionTestResult.CreateCancelled();
            }
            catch (SslHandshakeException ex)
            {
                logger.LogError($"{GetType().Name} failed - Untrusted Certificate: {ex.Message}");
                return ConnectionTestResult.CreateFailed(ex.Message, certificateValidator.CertificateInfo);
            }
            catch (AuthenticationException ex)
            {
                logger.LogError($"{GetType().Name} failed - authentication: {ex.Message}");
                return ConnectionTestResult.CreateFailed(ex.Message, isAuthenticationError: true);
            }
            catch (Exception ex)
            {
                logger.LogError($"{GetType().Name} failed: {ex.Message}");
                return ConnectionTestResult.CreateFailed(ex.Message);
            }
        }
    }
}
