/*
 * Opens and authenticates the account's POP3 connection from its stored settings. Certificate
 * validation is installed first, then the server address, port and security mode are read and
 * passed to Connect. A handshake rejected because of the certificate is reported as
 * CertificateValidationException. Authentication uses either an OAuth2 access token or a username
 * and password.
 */
using MailKit.Security;
using OfficeSuite.DependencyInjection;
using OfficeSuite.Framework;
using OfficeSuite.Mail.Common;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Mail.Core.Exceptions;
using OfficeSuite.Mail.Core.Interfaces;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using System.Net;
using System.Threading;

namespace OfficeSuite.Mail.Core.Pop3
{
	[Injectable<IInboundConnectionConnector>]
	internal class Pop3Connector : IInboundConnectionConnector
	{
		/// <summary>
		/// The logger.
		/// </summary>
		protected readonly ILogger logger;

		/// <summary>
		/// The POP3 connection.
		/// </summary>
		protected readonly Pop3Connection pop3Connection;

		private readonly IAccountSettingsService accountSettingsService;
		private readonly ICertificatesSettingsHelper certHelper;
		private readonly IAuthenticationInfo accountNetworkCredentialsProvider;

		public Pop3Connector(ILogger logger, IInboundConnection inboundConnection, IAccountSettingsService accountSettingsService,
			ICertificatesSettingsHelper certHelper, IAuthenticationInfo accountNetworkCredentialsProvider)
		{
			this.logger = logger;
			// The as cast yields null when the injected connection is some other
			// IInboundConnection type.
			pop3Connection = inboundConnection as Pop3Connection;
			this.accountSettingsService = accountSettingsService;
			this.certHelper = certHelper;
			this.accountNetworkCredentialsProvider = accountNetworkCredentialsProvider;
		}

		/// <summary>
		/// Connect to the remote server and authenticate.
		/// </summary>
		/// <param name="shutdownToken">The cancellation token.</param>
		/// <exception cref="CertificateValidationException">.</exception>
		public void ConnectAndAuthenticate(CancellationToken shutdownToken)
		{
			logger.LogInfo("Pop3Connector: executing...");
			// An already open connection is reused, so calling this again neither reconnects nor
			// authenticates a second time.
			if (!pop3Connection.IsConnected)
			{
				// The callback must be set before Connect, because the TLS handshake runs inside
				// Connect; it accepts the certificates the user has already allowed.
				var certValidator = new CertificateValidator(certHelper.GetAllowedUntrustedCertificates());
				pop3Connection.ServerCertificateValidationCallback = certValidator.ServerCertificateValidationCallback;

				//// Initialize the remote server.
				var remoteServerName = accountSettingsService.GetValue<string>(MailAccountSettingsDefinitions.IncomingServerAddress);
				var remoteServerPort = accountSettingsService.GetValue<int>(MailAccountSettingsDefinitions.IncomingServerPort);
				// The stored mail-specific option is converted to MailKit's SecureSocketOptions in
				// the Connect call below.
				var securedConnectionType = accountSettingsService.GetValue<MailSecureSocketOptions>(MailAccountSettingsDefinitions.IncomingSecureConnection);

				try
				{
					pop3Connection.Connect(
							remoteServerName,
							remoteServerPort,
							MailSecureSocketOptionsConverter.ToSecureSocketOptions(securedConnectionType),
							shutdownToken);
				}
				catch (SslHandshakeException e) when (e?.InnerException is System.Security.Authentication.AuthenticationException)
				{
					// Passes on the certificate the validator recorded during the handshake, so
					// the caller can show it to the user.
					throw new CertificateValidationException(certValidator.CertificateInfo!, e);
				}

				logger.LogInfo("Pop3Connector: authenticating...");

				if (accountNetworkCredentialsProvider.IsOauth)
				{
					// The token is fetched synchronously and sent as the password of the OAuth2
					// SASL mechanism.
					var credentials = new NetworkCredential(accountNetworkCredentialsProvider.UserName, accountNetworkCredentialsProvider.GetAccessTokenAsync().GetAwaiter().GetResult());
					pop3Connection.Authenticate(new SaslMechanismOAuth2(credentials), shutdownToken);
				}
				else
				{
					var networkCredential = new NetworkCredential(accountNetworkCredentialsProvider.UserName, accountNetworkCredentialsProvider.Password);

					// Missing credentials fail locally, without a round trip to the server.
					if (string.IsNullOrEmpty(networkCredential.UserName) || string.IsNullOrEmpty(networkCredential.Password))
					{
						throw new AuthenticationException("Missing username and/or password");
					}

					pop3Connection.Authenticate(networkCredential, shutdownToken);
				}
			}
		}

	}
}
