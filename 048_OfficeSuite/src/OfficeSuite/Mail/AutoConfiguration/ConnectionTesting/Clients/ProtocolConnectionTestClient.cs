/*
 * Adapts a MailKit mail service to the connection test client interface for IMAP, POP3 and SMTP.
 * The certificate callback, connection state and authentication state are read from and written to
 * the wrapped service. Connect and authenticate calls are forwarded to it after their arguments
 * are converted. Subclasses decide only whether a server counts as authenticatable. The instance
 * owns the wrapped service and disposes it with itself.
 */
using System.Threading;
using System.Threading.Tasks;
using MailKit;
using MailKit.Security;

using Net = System.Net;

namespace OfficeSuite.Mail.AutoConfiguration.ConnectionTesting.Clients;

internal abstract class ProtocolConnectionTestClient : IConnectionTestClient
{
	protected readonly IMailService mailService;

	public abstract bool IsAuthenticatable { get; }

	public ProtocolConnectionTestClient(IMailService mailService)
	{
		this.mailService = mailService;
	}

	public Net.Security.RemoteCertificateValidationCallback ServerCertificateValidationCallback
	{
		get => mailService.ServerCertificateValidationCallback;
		set => mailService.ServerCertificateValidationCallback = value;
	}

	public bool IsConnected => mailService.IsConnected;
	public bool IsAuthenticated => mailService.IsAuthenticated;

	public Task ConnectAsync(
		string host,
		int port = 0,
		Common.Enums.MailSecureSocketOptions options = Common.Enums.MailSecureSocketOptions.StartTlsWhenAvailable,
		CancellationToken cancellationToken = default)
	{
		// The application's socket option enum is translated to MailKit's SecureSocketOptions
		// before the call, so callers never depend on MailKit types.
		return mailService.ConnectAsync(host, port, Common.Enums.MailSecureSocketOptionsConverter.ToSecureSocketOptions(options), cancellationToken);
	}

	public void Disconnect(bool quit, CancellationToken cancellationToken = default)
	{
		mailService.Disconnect(quit, cancellationToken);
	}

	public Task AuthenticateAsync(string username, string password, bool isOauth = false, CancellationToken cancellationToken = default)
	{
		// Both branches use the same credential; for OAuth, SaslMechanismOAuth2 sends the password
		// field as the access token.
		var credentials = new Net.NetworkCredential(username, password);

		if (isOauth)
		{
			return mailService.AuthenticateAsync(
				new SaslMechanismOAuth2(credentials),
				cancellationToken);
		}
		else
		{
			return mailService.AuthenticateAsync(
				credentials,
				cancellationToken);
		}
	}

	public void Dispose()
	{
		// Disposing this wrapper also disposes the injected mail service, so the service must not
		// be shared with other code.
		mailService?.Dispose();
	}
}
