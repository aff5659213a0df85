using System.Net;
using System.Threading;
using MailKit.Security;
using OfficeSuite.Framework;
using OfficeSuite.Mail.Common;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Mail.Core.Exceptions;
using OfficeSuite.Mail.Core.Interfaces;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.ServiceInterfaces;

namespace OfficeSuite.Mail.Core.Smtp;

/// <summary>
/// Opens the account's SMTP connection at its outgoing server and signs in with its outgoing credentials where the
/// server asks for them.
/// </summary>
internal class SmtpConnector : IOutboundConnectionConnector
{
    private readonly ILogger logger;
    private readonly SmtpConnection smtpConnection;
    private readonly IAccountSettingsService accountSettingsService;
    private readonly ICertificatesSettingsHelper certHelper;
    private readonly IAuthenticationInfo authenticationInfo;

    public SmtpConnector(ILogger logger, IOutboundConnection outboundConnection, IAccountSettingsService accountSettingsService,
        ICertificatesSettingsHelper certHelper, IAuthenticationInfo authenticationInfo)
    {
        this.logger = logger;
        smtpConnection = (SmtpConnection)outboundConnection;
        this.accountSettingsService = accountSettingsService;
        this.certHelper = certHelper;
        this.authenticationInfo = authenticationInfo;
    }

    public bool RequiresAuthentication => authenticationInfo.RequiresAuthentication;

    public void ConnectAndAuthenticate(CancellationToken cancellationToken)
    {
        logger.LogInfo("SmtpConnector: executing...");
        if (smtpConnection.IsConnected)
        {
            return;
        }

        var certValidator = new CertificateValidator(certHelper.GetAllowedUntrustedCertificates());
        smtpConnection.ServerCertificateValidationCallback = certValidator.ServerCertificateValidationCallback;

        var serverName = accountSettingsService.GetValue<string>(MailAccountSettingsDefinitions.OutgoingServerAddress);
        var serverPort = accountSettingsService.GetValue<int>(MailAccountSettingsDefinitions.OutgoingServerPort);
        var secureConnection = accountSettingsService.GetValue<MailSecureSocketOptions>(MailAccountSettingsDefinitions.OutgoingSecureConnection);

        try
        {
            smtpConnection.Connect(serverName, serverPort, MailSecureSocketOptionsConverter.ToSecureSocketOptions(secureConnection), cancellationToken);
        }
        catch (SslHandshakeException e) when (e?.InnerException is System.Security.Authentication.AuthenticationException)
        {
            throw new CertificateValidationException(certValidator.CertificateInfo!, e);
        }

        if (!RequiresAuthentication)
        {
            return;
        }

        logger.LogInfo("SmtpConnector: authenticating...");
        if (authenticationInfo.IsOauth)
        {
            var credentials = new NetworkCredential(authenticationInfo.UserName, authenticationInfo.GetAccessTokenAsync(cancellationToken).GetAwaiter().GetResult());
            smtpConnection.Authenticate(new SaslMechanismOAuth2(credentials), cancellationToken);
        }
        else
        {
            smtpConnection.Authenticate(new NetworkCredential(authenticationInfo.UserName, authenticationInfo.Password), cancellationToken);
        }
    }
}
