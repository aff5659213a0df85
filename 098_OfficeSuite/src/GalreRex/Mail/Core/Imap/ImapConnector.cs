/*
 * Opens and logs into the account's IMAP connection when it is not already connected. Server
 * address, port and security mode come from the account settings, and the user name and password
 * come from the account credentials. Progress is pushed to an observer as Connecting,
 * Authenticating and then Authenticated. An empty password selects OAuth2: an access token is
 * fetched and sent through a SASL OAuth2 mechanism instead of a plain login.
 */
namespace OfficeSuite.Mail.Core.Imap
{
    using System;
    using System.Net;
    using System.Security.Authentication;
    using System.Threading;
    using MailKit;
    using MailKit.Security;
    using OfficeSuite.Framework;
    using OfficeSuite.Mail.Common;
    using OfficeSuite.Mail.Common.Enums;
    using OfficeSuite.Mail.Core.Exceptions;
    using OfficeSuite.Mail.Core.Interfaces;
    using OfficeSuite.Mail.Storage.Data;
    using OfficeSuite.Organizer.Core.ServiceInterfaces;
    using OfficeSuite.Storage.Interfaces;

    internal class ImapConnector : IInboundConnectionConnector
    {
        protected readonly ILogger logger;
        protected readonly ImapConnection imapConnection;
        private readonly IAccountSettingsService accountSettingsService;
        private readonly IOAuthAccessTokenProvider accessTokenProvider;
        private readonly ICertificatesSettingsHelper certHelper;
        private readonly IAccountCredentials accountCredentials;
        private readonly IObserver<MailOperationStateChangedEventArgs> stateChangedObserver;

        public ImapConnector(ILogger logger, IInboundConnection inboundConnection, IDbContextFactory<MailAccountDbContext> storageFactory, IAccountSettingsService accountSettingsService, IOAuthAccessTokenProvider accessTokenProvider, ICertificatesSettingsHelper certHelper, IAccountCredentials accountCredentials, IObserver<MailOperationStateChangedEventArgs> stateChangedObserver)
        {
            this.logger = logger;
            // The connection passed in must be an ImapConnection; any other type leaves this field
            // null.
            this.imapConnection = inboundConnection as ImapConnection;
            this.accountSettingsService = accountSettingsService;
            this.accessTokenProvider = accessTokenProvider;
            this.certHelper = certHelper;
            this.accountCredentials = accountCredentials;
            this.stateChangedObserver = stateChangedObserver;
        }

        public void ConnectAndAuthenticate(CancellationToken shutdownToken)
        {
            logger.Log(LogType.Information, "ConnectAndAuthenticateCommand: executing...");

            // If the connection is already open, nothing is done and no state events are sent.
            if (!imapConnection.IsConnected)
            {
                stateChangedObserver.OnNext(new MailOperationStateChangedEventArgs()
                {
                    State = MailOperationState.Connecting
                });

                var imapHost = accountSettingsService.GetValue<string>(MailAccountSettingsDefinitions.IncomingServerAddress);
                var imapPort = accountSettingsService.GetValue<int>(MailAccountSettingsDefinitions.IncomingServerPort);
                var secureConnection = accountSettingsService.GetValue<MailSecureSocketOptions>(MailAccountSettingsDefinitions.IncomingSecureConnection);
                
                var username = this.accountCredentials.IncomingUsername;
                var password = this.accountCredentials.IncomingPassword;

                // A null or empty password switches to the token path; the token then replaces the
                // password in the credential.
                var oauthToken = string.IsNullOrEmpty(password);
                var credential = new NetworkCredential(username, oauthToken ? accessTokenProvider.GetAccessToken() : password);

                // The validator is attached before Connect so that it judges the server
                // certificate during the TLS handshake. It also collects that certificate's
                // details for the error below.
                var certValidator = new CertificateValidator(this.certHelper.GetAllowedUntrustedCertificates());
                imapConnection.ServerCertificateValidationCallback = certValidator.ServerCertificateValidationCallback;
                try
                {
                    imapConnection.Connect(imapHost, imapPort, secureConnection.ToSecureSocketOptions(), shutdownToken);
                }
                catch (MailKit.Security.SslHandshakeException exc) when (exc?.InnerException is System.Security.Authentication.AuthenticationException)
                {
                    // Only a handshake failure caused by an authentication error is converted. It
                    // becomes a CertificateValidationException carrying the certificate info, and
                    // other handshake errors propagate unchanged.
                    throw new CertificateValidationException(certValidator.CertificateInfo, exc);
                }

                stateChangedObserver.OnNext(new MailOperationStateChangedEventArgs()
                {
                    State = MailOperationState.Authenticating
                });

                if (oauthToken)
                {
                    imapConnection.Authenticate(new SaslMechanismOAuth2(credential), shutdownToken);
                }
                else
                {
                    imapConnection.Authenticate(credential, shutdownToken);
                }

                // Reached only when Authenticate returns normally; after a failed login the last
                // state reported is Authenticating.
                stateChangedObserver.OnNext(new MailOperationStateChangedEventArgs()
                {
                    State = MailOperationState.Authenticated
                });
            }
        }
    }
}
