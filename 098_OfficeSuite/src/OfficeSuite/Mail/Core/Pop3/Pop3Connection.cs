/*
 * Wraps the MailKit POP3 client so that a blocking connect can be cancelled and so that connection
 * state is reported through the Status property. Connect starts the library's asynchronous connect
 * and waits for it or for cancellation. An attempt left running by cancellation is kept in
 * connectionTask and awaited by the next Connect call before a fresh attempt starts. The client's
 * Connected, Authenticated and Disconnected events feed Status, which raises
 * ConnectionStatusChanged under syncRoot.
 */
using MailKit;
using MailKit.Net.Pop3;
using MailKit.Security;
using QuareFen.Threading.Tasks;
using OfficeSuite.DependencyInjection;
using OfficeSuite.Framework;
using OfficeSuite.Mail.Common;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Mail.Core.Interfaces;
using OfficeSuite.Organizer.Configuration;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.Enums;
using OfficeSuite.Organizer.Core.EventArguments;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace OfficeSuite.Mail.Core.Pop3
{
	/// <summary>
	/// Represents a POP3 connection.
	/// </summary>
	[Injectable<IInboundConnection>(Lifetime = ServiceLifetime.Transient)]
	internal class Pop3Connection : Pop3Client, IInboundConnection, IConnectionStatus
	{
		private readonly ILogger logger;
		private readonly IGlobalSettings settings;
		private readonly IAccountSettingsService accountSettingsService;
		/// <summary>
		/// Holds a connect attempt that was still running when its caller was cancelled, so the
		/// next Connect can wait for it to finish.
		/// </summary>
		private Task? connectionTask;

		public Pop3Connection(ILogger logger, IGlobalSettings settings, IAccountSettingsService accountSettingsService)
		{
			this.logger = logger;
			this.settings = settings;
			this.accountSettingsService = accountSettingsService;
			syncRoot = new object();
		}

		/// <inheritdoc />
		public override void Connect(string host, int port = 0, SecureSocketOptions options = SecureSocketOptions.Auto, CancellationToken cancellationToken = default)
		{
			if (!IsConnected)
			{
				// A previous call was cancelled while its attempt ran on; waiting here keeps two
				// connects from overlapping on one client.
				if (connectionTask != null)
				{
					try
					{
						connectionTask.GetAwaiter().GetResult();
					}
					catch (Exception)
					{
						// The outcome of an earlier attempt was already reported to its own caller.
					}

					connectionTask = null;
				}
				// The earlier attempt may have connected after all, so the state is checked again
				// before starting over.
				if (!IsConnected)
				{
					// Removing before adding keeps exactly one subscription per handler across
					// repeated Connect calls.
					Disconnected -= Pop3ConnectionDisconnected;
					Authenticated -= Pop3ConnectionAuthenticated;
					Connected -= Pop3ConnectionConnected;

					Disconnected += Pop3ConnectionDisconnected;
					Authenticated += Pop3ConnectionAuthenticated;
					Connected += Pop3ConnectionConnected;

					connectionTask = ConnectAsync(host, port, options, cancellationToken);
					using (CancellationTokenTaskSource cancellationTcs = new CancellationTokenTaskSource(cancellationToken))
					{
						// Waits for whichever finishes first, the connect or the token; the
						// token's own task never faults, so nothing is thrown here.
						Task.WhenAny(connectionTask, cancellationTcs.Task).GetAwaiter().GetResult();
					}

					// On cancellation connectionTask is left set on purpose, so the still-running
					// attempt is awaited by the next call.
					cancellationToken.ThrowIfCancellationRequested();

					var completedTask = connectionTask;
					connectionTask = null;
					// Rethrows any failure of the connect, such as a TLS handshake error, to the
					// caller.
					completedTask.GetAwaiter().GetResult();
				}
			}
		}

		private void Pop3ConnectionDisconnected(object? sender, EventArgs e)
		{
			Status = RemoteConnectionStatus.Disconnected;
		}

		private void Pop3ConnectionConnected(object? sender, EventArgs e)
		{
			Status = RemoteConnectionStatus.Connected;
		}

		private void Pop3ConnectionAuthenticated(object? sender, AuthenticatedEventArgs e)
		{
			Status = RemoteConnectionStatus.Authenticated;
		}

		/// <inheritdoc />
		public event EventHandler<ConnectionStatusEventArgs>? ConnectionStatusChanged;

		private object syncRoot;

		public RemoteConnectionStatus Status
		{
			get
			{
				lock (syncRoot)
				{
					return status;
				}
			}

			protected set
			{
				// Unlocked comparison skips the lock when nothing changes.
				if (status != value)
				{
					ConnectionStatusEventArgs connectionStatusEventArgs;

					lock (syncRoot)
					{
						// Checked again under the lock, so only one concurrent setter applies a
						// change.
						if (status == value)
						{
							return;
						}

						connectionStatusEventArgs = new ConnectionStatusEventArgs { OldStatus = status };
						status = value;
						connectionStatusEventArgs.NewStatus = value;
					}

					// Raised outside the lock so that handlers reading Status cannot deadlock.
					ConnectionStatusChanged?.Invoke(this, connectionStatusEventArgs);

					logger.LogDebug($"Pop3Connection.Status changed: {status}");
				}
			}
		}

		private RemoteConnectionStatus status;

		/// <inheritdoc />
		public MailCapabilities ServerCapabilities { get; private set; }

		/// <summary>
		/// Builds the path from the POP3 log directory, the account's mail address and the current
		/// tick count, so each call yields a new file name.
		/// </summary>
		private static string GetLogFileName(IAccountSettingsService accountSettingsService, IGlobalSettings settings)
		{
			var pop3LogsDirectory = settings.Pop3LogsDirectory;
			var logFilename = pop3LogsDirectory + $"/{accountSettingsService.GetValue<string>(MailAccountSettingsDefinitions.MailAddress)}-{DateTime.Now.Ticks}.log";
			return logFilename;
		}

		/// <summary>
		/// Disconnects this instance.
		/// </summary>
		public void Disconnect()
		{
			try
			{
				// Sends QUIT before closing; failures are only logged, never thrown.
				Disconnect(true, default);
			}
			catch (Exception e)
			{
				logger.LogError(e);
			}

		}
	}
}
