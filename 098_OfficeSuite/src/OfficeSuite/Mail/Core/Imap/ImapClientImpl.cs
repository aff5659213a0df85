/*
 * Wraps the MailKit IMAP client for one mail account. Connect reads host, port and security mode
 * from account settings and validates the server certificate against the allowed untrusted
 * certificates; AuthenticateAsync then signs in with an OAuth2 token or a username and password,
 * retrying failed sign-ins. After each Connected or Authenticated event it removes Annotate from
 * the IMAP capabilities and recomputes ServerCapabilities, which AuthenticateAsync first clears.
 * Folders that MailKit creates come from the injected factory and are hooked so that a rename on
 * the server updates the matching local folder record.
 */
using MailKit;
using MailKit.Net.Imap;
using MailKit.Security;
using QuareFen.Core.Contracts.Interfaces;
using OfficeSuite.Framework;
using OfficeSuite.Mail.Common;
using OfficeSuite.Mail.Common.Constants;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Mail.Core.Configuration;
using OfficeSuite.Mail.Core.Exceptions;
using OfficeSuite.Mail.Storage.Data;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Core.Sync;
using OfficeSuite.Organizer.Data;
using OfficeSuite.Organizer.Media;
using OfficeSuite.Storage;
using System;
using System.Linq;
using System.Net.Security;
using System.Runtime.ExceptionServices;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using ILogger = QuareFen.Core.Contracts.Interfaces.ILogger;

namespace OfficeSuite.Mail.Core.Imap;

#nullable enable
internal class ImapClientImpl : ImapClient, IImapClient
{
	protected readonly OfficeSuite.Framework.ILogger logger;

	private readonly IThreadIdentity workerThreadIdentity;

	private readonly IAccountSettingsService accountSettingsService;

	private readonly ICertificatesSettingsHelper certHelper;

	private readonly IAuthenticationInfo accountNetworkCredentialsProvider;

	/// <summary>
	/// Builds every folder object MailKit asks for; CreateImapFolder expects its result to be a
	/// RemoteFolder so it can hook the Renamed event.
	/// </summary>
	private readonly Func<ImapFolderConstructorArgs, ImapFolder> mailFolderFactory;

	private readonly IMailAccountDbContext mailDbContext;

	public ImapClientImpl(OfficeSuite.Framework.ILogger logger, IThreadIdentity workerThreadIdentity, IAccountSettingsService accountSettingsService, Func<string?, IProtocolLogger> protocolLoggerFactory, ICertificatesSettingsHelper certHelper, IAuthenticationInfo accountNetworkCredentialsProvider, Func<ImapFolderConstructorArgs, ImapFolder> mailFolderFactory, IMailAccountDbContext mailDbContext)
		: base(protocolLoggerFactory(null))
	{
		this.logger = logger;
		this.workerThreadIdentity = workerThreadIdentity;
		this.accountSettingsService = accountSettingsService;
		this.certHelper = certHelper;
		this.accountNetworkCredentialsProvider = accountNetworkCredentialsProvider;
		this.mailFolderFactory = mailFolderFactory;
		this.mailDbContext = mailDbContext;
		// Passes null to the protocol logger factory.
		base.CheckCertificateRevocation = false;
		base.Authenticated += ImapClientImpl_Authenticated;
		base.Connected += ImapClientImpl_Connected;
	}

	protected override ImapFolder CreateImapFolder(ImapFolderConstructorArgs args)
	{
		// The factory result is cast to RemoteFolder so Folder_Renamed can keep the local database
		// in step with server-side renames.
		RemoteFolder remoteFolder = mailFolderFactory(args) as RemoteFolder;
		remoteFolder.Renamed += Folder_Renamed;
		return remoteFolder;
	}

	private void ImapClientImpl_Authenticated(object? sender, AuthenticatedEventArgs e)
	{
		workerThreadIdentity.VerifyAccess();
		// Both events run the same two steps because the capability set can change after
		// connecting and again after signing in.
		OverrideImapCapabilities();
		SetClientCapabilities();
	}

	private void ImapClientImpl_Connected(object? sender, ConnectedEventArgs e)
	{
		workerThreadIdentity.VerifyAccess();
		OverrideImapCapabilities();
		SetClientCapabilities();
	}

	public void Connect(CancellationToken shutdownToken)
	{
		workerThreadIdentity.VerifyAccess();
		logger.LogInfo("OsmImapClient: connecting...");
		// Does nothing if the client is already connected, so repeated calls are harmless.
		if (!base.IsConnected)
		{
			// A new validator is built on each connect so it reflects the current list of allowed
			// untrusted certificates and records the certificate it sees.
			CertificateValidator certificateValidator = new CertificateValidator(certHelper.GetAllowedUntrustedCertificates());
			base.ServerCertificateValidationCallback = certificateValidator.ServerCertificateValidationCallback;
			try
			{
				string serverAddress = accountSettingsService.GetValue<string>(MailAccountSettingsDefinitions.IncomingServerAddress);
				int serverPort = accountSettingsService.GetValue<int>(MailAccountSettingsDefinitions.IncomingServerPort);
				MailSecureSocketOptions secureConnection = accountSettingsService.GetValue<MailSecureSocketOptions>(MailAccountSettingsDefinitions.IncomingSecureConnection);
				Connect(serverAddress, serverPort, MailSecureSocketOptionsConverter.ToSecureSocketOptions(secureConnection), shutdownToken);
				logger.LogInfo("OsmImapClient: connected");
			}
			catch (SslHandshakeException ex) when (ex.InnerException is System.Security.Authentication.AuthenticationException)
			{
				// Turns a TLS handshake rejected by certificate checks into a
				// CertificateValidationException carrying the certificate info the validator
				// captured.
				throw new CertificateValidationException(certificateValidator.CertificateInfo, ex);
			}
		}
	}

	public async Task AuthenticateAsync(CancellationToken shutdownToken)
	{
		workerThreadIdentity.VerifyAccess();
		logger.LogInfo("OsmImapClient: authenticating...");
		// Cleared first so ServerCapabilities reads None until the Authenticated event recomputes
		// it.
		ResetClientCapabilities();
		await RetryOnAuthenticationException(delegate
		{
			if (accountNetworkCredentialsProvider.IsOauth)
			{
				System.Net.NetworkCredential credentials = new System.Net.NetworkCredential(accountNetworkCredentialsProvider.UserName, accountNetworkCredentialsProvider.GetAccessTokenAsync().GetAwaiter().GetResult());
				Authenticate(new SaslMechanismOAuth2(credentials), shutdownToken);
			}
			else
			{
				System.Net.NetworkCredential networkCredential = new System.Net.NetworkCredential(accountNetworkCredentialsProvider.UserName, accountNetworkCredentialsProvider.Password);
				// A username or password that is null or empty is rejected before contacting the
				// server; RetryOnAuthenticationException still retries it.
				if (string.IsNullOrEmpty(networkCredential.UserName) || string.IsNullOrEmpty(networkCredential.Password))
				{
					throw new AuthenticationException("Missing username and/or password");
				}
				Authenticate(networkCredential, shutdownToken);
			}
		}, shutdownToken);
		logger.LogInfo("OsmImapClient: authenticated");
	}

	public MailCapabilities ServerCapabilities { get; private set; }

	private void OverrideImapCapabilities()
	{
		// Clears only the Annotate bit of the flag set and leaves all other capabilities as the
		// server reported them.
		base.Capabilities &= ~ImapCapabilities.Annotate;
	}

	private void SetClientCapabilities()
	{
		MailCapabilities mailCapabilities = MailCapabilities.None;
		// GMailExt1 is the only server flag mapped; without it ServerCapabilities stays None.
		if (base.Capabilities.HasFlag(ImapCapabilities.GMailExt1))
		{
			mailCapabilities |= MailCapabilities.UnSelectCapability;
		}
		ServerCapabilities = mailCapabilities;
	}

	private void ResetClientCapabilities()
	{
		ServerCapabilities = MailCapabilities.None;
	}

	private void Folder_Renamed(object? sender, FolderRenamedEventArgs e)
	{
		RemoteFolder remoteFolder = sender as RemoteFolder;
		string newName = e.NewName;
		string oldName = e.OldName;
		// Keeps the last path segment as the display name: with '/' as separator, "Work/Projects"
		// gives "Projects".
		string newLocalName = newName.Split(remoteFolder.DirectorySeparator).Last();
		// Finds folders by UidValidity, then matches the old remote name; SingleOrDefault throws
		// if more than one record matches.
		Folder folder = (from f in mailDbContext.Folders.Find(FolderColumn.UidValidity, remoteFolder.UidValidity)
			where f.RemoteName == oldName
			select f).SingleOrDefault();
		// If no local record matches, the rename is ignored.
		if (folder != null)
		{
			folder.Name = newLocalName;
			folder.RemoteName = newName;
			mailDbContext.Folders.Update(folder);
		}
	}

	protected async Task RetryOnAuthenticationException(Action action, CancellationToken cancellationToken)
	{
		// Indexes 0 to 3 give up to four attempts with a 3000 ms pause between them; any exception
		// other than AuthenticationException escapes at once.
		for (int i = 0; i <= 3; i++)
		{
			try
			{
				action();
				break;
			}
			catch (AuthenticationException ex)
			{
				if (i == 3)
				{
					// Rethrows the last failure with its original stack trace.
					ExceptionDispatchInfo.Capture(ex).Throw();
					break;
				}
				logger.LogWarn($"OsmImapClient.AuthenticateAsync failed: {ex.Message}. Retrying after {3000} ms...");
				// Cancelling the token ends the wait early by throwing instead of retrying.
				await Task.Delay(3000, cancellationToken);
			}
		}
	}
}
