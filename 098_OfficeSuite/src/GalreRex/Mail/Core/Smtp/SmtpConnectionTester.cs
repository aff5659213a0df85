/*
 * Tests SMTP settings by connecting, and optionally authenticating, with the inherited MailKit
 * SmtpClient, and reports the outcome as a ConnectionTestResult instead of throwing. Each test
 * first drops any existing connection, installs a CertificateValidator built from the ignored
 * certificate list, and connects with the host data's outgoing address, port and security option.
 * It then disconnects through a private wrapper that logs and swallows errors. Failures are sorted
 * into cancellation, an untrusted certificate carrying the validator's certificate info, and any
 * other error message.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using MailKit.Net.Smtp;
using MailKit.Security;
using OfficeSuite.Framework;
using OfficeSuite.Mail.Common.DataTransfer;
using OfficeSuite.Mail.Core.Interfaces;

namespace OfficeSuite.Mail.Core.Smtp
{
	public class SmtpConnectionTester : SmtpClient, IOutboundConnectionTester
	{
		private readonly ILogger logger;

		public SmtpConnectionTester(ILogger logger)
		{
			this.logger = logger;
		}

		public async Task<ConnectionTestResult> TestConnectAsync(MailHostData hostData, IList<string> ignoredCertificates, CancellationToken cancellationToken = default(CancellationToken))
		{
			var connectionTestResult = new ConnectionTestResult();
			var cv = new CertificateValidator(ignoredCertificates);

			try
			{
				if (IsConnected)
				{
					// MailKit refuses to connect a client that is already connected, so a leftover
					// connection is closed first, here without the caller's token.
					await DisconnectAsync(true, default(CancellationToken));
				}

				// Must be assigned before ConnectAsync, because the callback is consulted during
				// the TLS handshake.
				ServerCertificateValidationCallback = cv.ServerCertificateValidationCallback;
				await ConnectAsync(hostData.OutgoingServerAddress, hostData.OutgoingServerPort, hostData.OutgoingSecureConnection, cancellationToken);
				// Success is recorded before disconnecting; the wrapper swallows disconnect
				// errors, so a failed disconnect still leaves the result successful.
				connectionTestResult.IsSuccessful = true;

				await DisconnectAsync();
			}
			catch (OperationCanceledException)
			{
				connectionTestResult.IsSuccessful = false;
				connectionTestResult.IsCancelled = true;
				connectionTestResult.Error = "Cancelled by user";
			}
			catch (SslHandshakeException sshex) when (sshex?.InnerException is System.Security.Authentication.AuthenticationException)
			{
				connectionTestResult.IsSuccessful = false;
				connectionTestResult.IsUntrustedCertificate = true;
				connectionTestResult.UntrustedCertificate = cv.CertificateInfo;
				logger.Log(LogType.ERROR, "SmtpConnectionTester.TestConnectAsync failed - Untrusted Certificate: " + sshex.Message);
				connectionTestResult.Error = sshex.Message;
			}
			catch (Exception ex)
			{
				// IsSuccessful is not set here, so it keeps whatever value ConnectionTestResult
				// starts with.
				logger.Log(LogType.ERROR, "SmtpConnectionTester.TestConnectAsync failed: " + ex.Message);
				connectionTestResult.Error = ex.Message.ToString(); ;
			}

			return connectionTestResult;
		}

		public async Task<ConnectionTestResult> TestAuthenticateAsync(MailHostData hostData, string username, string password, IList<string> ignoredCertificates, bool isOAuth2, CancellationToken cancellationToken = default(CancellationToken))
		{
			var connectionTestResult = new ConnectionTestResult();
			// The same credential serves both paths; for OAuth2, MailKit's SaslMechanismOAuth2
			// reads the access token from the password field.
			var credentials = new NetworkCredential(username, password);
			var cv = new CertificateValidator(ignoredCertificates);

			try
			{
				if (IsConnected)
				{
					// Unlike the connection test, closing a leftover connection here honours the
					// caller's token.
					await DisconnectAsync(true, cancellationToken);
				}

				ServerCertificateValidationCallback = cv.ServerCertificateValidationCallback;
				
				await ConnectAsync(hostData.OutgoingServerAddress, hostData.OutgoingServerPort, hostData.OutgoingSecureConnection, cancellationToken);
					
				if (isOAuth2)
				{
					await AuthenticateAsync(new MailKit.Security.SaslMechanismOAuth2(credentials), cancellationToken);
				}
				else
				{
					await AuthenticateAsync(credentials, cancellationToken);
				}				

				// Set only after connection and authentication both succeed, so a rejected login
				// ends in the general catch.
				connectionTestResult.IsSuccessful = true;
				await DisconnectAsync();
			}
			catch (OperationCanceledException)
			{
				connectionTestResult.IsSuccessful = false;
				connectionTestResult.IsCancelled = true;
				connectionTestResult.Error = "Cancelled by user";
			}
			catch (MailKit.Security.SslHandshakeException sshex) when (sshex?.InnerException is System.Security.Authentication.AuthenticationException)
			{
				connectionTestResult.IsSuccessful = false;
				connectionTestResult.IsUntrustedCertificate = true;
				connectionTestResult.UntrustedCertificate = cv.CertificateInfo;
				logger.Log(LogType.ERROR, "SmtpConnectionTester.TestAuthenticateAsync failed - Untrusted Certificate: " + sshex.Message);
				connectionTestResult.Error = sshex.Message;
			}
			catch (Exception ex)
			{
				logger.Log(LogType.ERROR, "SmtpConnectionTester.TestAuthenticateAsync failed: " + ex.Message);
				connectionTestResult.Error = ex.Message.ToString(); ;
			}

			return connectionTestResult;
		}

		/// <summary>
		/// One-parameter overload of MailKit's DisconnectAsync that always sends QUIT and logs
		/// instead of throwing; both tests call it with no token.
		/// </summary>
		private async Task DisconnectAsync(CancellationToken cancellationToken = default(CancellationToken))
		{
			try
			{
				await DisconnectAsync(true, cancellationToken);
			}
			catch (Exception ex)
			{
				logger.Log(LogType.ERROR, "ImapConnectionTester.DisconnectAsync failed: " + ex.Message);
			}
		}
	}
}
