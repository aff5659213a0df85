using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.Framework;
using OfficeSuite.Mail.AutoConfiguration;
using OfficeSuite.Mail.AutoConfiguration.ConnectionTesting.Clients;
using OfficeSuite.Mail.Common.DataTransfer;
using OfficeSuite.Mail.Core.Exceptions;
using OfficeSuite.Mail.Core.Interfaces;

namespace OfficeSuite.Mail.Core.ConnectionTesting;

/// <summary>
/// Tests a server through a test client of its protocol: connects (and signs in) with the settings given, then
/// disconnects. The client's errors become a failed result: a refused sign-in, an untrusted certificate (handed back
/// unless it is among the ignored ones) or a server that is not found.
/// </summary>
public abstract class ConnectionTesterBase : IConnectionTester
{
    private readonly ILogger logger;
    private readonly IAutoConfigurationSettings autoConfigurationSettings;

    protected ConnectionTesterBase(ILogger logger, IAutoConfigurationSettings autoConfigurationSettings)
    {
        this.logger = logger;
        this.autoConfigurationSettings = autoConfigurationSettings;
    }

    protected abstract IConnectionTestClient CreateConnectionTestClient(string host);

    public Task<ConnectionTestResult> TestConnectAsync(MailConnectionSettings connSettings, IEnumerable<string> ignoredCertificates, CancellationToken cancellationToken)
    {
        return TestAsync(connSettings, null, null, ignoredCertificates, cancellationToken);
    }

    public Task<ConnectionTestResult> TestAuthenticateAsync(MailConnectionSettings connSettings, string username, string password, IEnumerable<string> ignoredCertificates, CancellationToken cancellationToken)
    {
        return TestAsync(connSettings, username, password ?? string.Empty, ignoredCertificates, cancellationToken);
    }

    private async Task<ConnectionTestResult> TestAsync(MailConnectionSettings connSettings, string username, string password, IEnumerable<string> ignoredCertificates, CancellationToken cancellationToken)
    {
        var certificateValidator = new CertificateValidator(ignoredCertificates ?? Array.Empty<string>());
        var serverSettings = connSettings.ServerSettings;

        try
        {
            using var client = CreateConnectionTestClient(serverSettings.ServerAddress);
            client.ServerCertificateValidationCallback = certificateValidator.ServerCertificateValidationCallback;
            await client.ConnectAsync(serverSettings.ServerAddress, serverSettings.ServerPort, serverSettings.SocketOptions, cancellationToken);

            if (password != null)
            {
                // With OAuth the password carries the access token.
                await client.AuthenticateAsync(username, password, connSettings.SupportsOAuth, cancellationToken);
            }

            client.Disconnect(true, cancellationToken);
            return ConnectionTestResult.CreateSuccessful();
        }
        catch (OperationCanceledException)
        {
            return ConnectionTestResult.CreateCancelled();
        }
        catch (CertificateValidationFailedException ex)
        {
            logger.LogError($"{GetType().Name} failed - Untrusted Certificate: {ex.Message}");
            return ConnectionTestResult.CreateFailed(ex.Message, certificateValidator.CertificateInfo);
        }
        catch (AuthenticationFailedException ex)
        {
            logger.LogError($"{GetType().Name} failed - authentication: {ex.Message}");
            return ConnectionTestResult.CreateFailed(ex.Message, isAuthenticationError: true);
        }
        catch (ServerNotFoundException ex)
        {
            logger.LogError($"{GetType().Name} failed - server not found: {ex.Message}");
            var result = ConnectionTestResult.CreateFailed(ex.Message);
            result.IsServerNotFound = true;
            return result;
        }
        catch (Exception ex)
        {
            logger.LogError($"{GetType().Name} failed: {ex.Message}");
            if (autoConfigurationSettings.LogAutoConfigurationExceptions)
            {
                logger.LogError(ex);
            }
            return ConnectionTestResult.CreateFailed(ex.Message);
        }
    }
}
