/*
 * Runs one connection probe against a discovered server configuration and returns whether it
 * passed. The probe passes only when three things hold: the connect finishes within ten seconds
 * (or before the caller cancels), the service then reports itself connected, and the subclass
 * judges the connection authenticatable. Subclasses supply the protocol-specific mail service and
 * the authenticatable check. Every outcome is turned into a logged false, never an exception:
 * refusal, timeout, cancellation or any other error. The shared logger and settings decide how
 * much of a failure is recorded.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
namespace OfficeSuite.Mail.AutoConfiguration.ConnectionTesting;

using MailKit;

using OfficeSuite.Framework;

internal abstract class TestConnectionBase(
    ILogger logger,
    IProtocolLoggerFactory protocolLoggerFactory,
    IAutoConfigurationSettings autoConfigurationSettings) :
    ITestConnection
{
    /// <summary>
    /// Fields are protected so subclasses can use the logger, protocol logger factory and settings
    /// when building their mail service.
    /// </summary>
    protected readonly ILogger logger = logger;
    protected readonly IProtocolLoggerFactory protocolLoggerFactory = protocolLoggerFactory;
    protected readonly IAutoConfigurationSettings autoConfigurationSettings = autoConfigurationSettings;

    public async Task<bool> TryConnect(
        ServerConfiguration serverConfiguration,
        CancellationToken cancellationToken)
    {
        // The ten-second limit is linked with the caller's token, so the attempt ends on whichever
        // fires first.
        using var timeoutTokenSource = new CancellationTokenSource(TimeSpan.FromSeconds(10));
        using var linkedTokenSource = CancellationTokenSource.CreateLinkedTokenSource(timeoutTokenSource.Token, cancellationToken);

        var isConnectable = false;

        try
        {
            logger.LogInfo(
                $"AutoConfiguration: TryConnect {serverConfiguration.ServerType} at {serverConfiguration.Host}:{serverConfiguration.Port}, SocketType: {serverConfiguration.SocketType}");

            // The service is created per attempt and disposed when the try block exits, on success
            // and on failure alike.
            using var mailService = CreateMailService(serverConfiguration.Host);

            // An unsupported socket type throws here, before any network work, and ends up in the
            // general exception handler.
            await mailService.ConnectAsync(serverConfiguration.Host, serverConfiguration.Port, serverConfiguration.SocketType.GetSecureSocketOptions(), linkedTokenSource.Token);

            if (mailService.IsConnected)
            {
                // The subclass check runs only on a live connection, because protocol capabilities
                // such as SMTP AUTH are known only after connecting.
                var connectible = IsAuthenticatable(mailService);

                if (connectible)
                {
                    isConnectable = true;

                    // A failure while politely quitting is ignored so that it cannot turn a
                    // successful probe into a failure; CancellationToken.None lets the quit run
                    // even if the timeout has already fired.
                    try
                    {
                        mailService.Disconnect(true, CancellationToken.None);
                    }
                    catch
                    {
                    }
                }
                else
                {
                    logger.LogInfo(
                        $"AutoConfiguration: TryConnect {serverConfiguration.ServerType} at {serverConfiguration.Host}:{serverConfiguration.Port}, SocketType: {serverConfiguration.SocketType} - connection is not authenticatable.");
                }
            }
            else
            {
                logger.LogInfo(
                    $"AutoConfiguration: TryConnect {serverConfiguration.ServerType} at {serverConfiguration.Host}:{serverConfiguration.Port}, SocketType: {serverConfiguration.SocketType} - could not connect to server.");
            }
        }
        catch (OperationCanceledException)
        {
            if (timeoutTokenSource.Token.IsCancellationRequested)
            {
                logger.LogInfo(
                    $"AutoConfiguration: TryConnect {serverConfiguration.ServerType} at {serverConfiguration.Host}:{serverConfiguration.Port}, SocketType: {serverConfiguration.SocketType} - cancelled by timeout.");
            }
        }
        catch (Exception ex)
        {
            logger.LogInfo(
                $"AutoConfiguration: TryConnect {serverConfiguration.ServerType} at {serverConfiguration.Host}:{serverConfiguration.Port}, SocketType: {serverConfiguration.SocketType} - failed: '{ex.Message}'");

            if (autoConfigurationSettings.LogAutoConfigurationExceptions)
            {
                logger.LogError(ex);
            }
        }

        // Stays false unless the connected and authenticatable branch was reached.
        return isConnectable;
    }

    /// <summary>
    /// Called once per attempt with the target host; the returned service is disposed by
    /// TryConnect.
    /// </summary>
    protected abstract IMailService CreateMailService(string host);

    /// <summary>
    /// Called only after a successful connect, with the same service instance.
    /// </summary>
    protected abstract bool IsAuthenticatable(IMailService mailService);
}
