/*
 * IMAP client base class that tracks the session state (disconnected, connected, authenticated)
 * from the client's own events and records which extra server features it detected. Connect
 * re-subscribes the event handlers and resets the status before calling the base connect. Connect
 * and Authenticate both clear the capability flags before the base call and recompute them
 * afterwards, so the flags match the capability list the client holds after each step. Status
 * changes and subscriptions to the change event share one lock.
 */
namespace OfficeSuite.Mail.Core.Imap
{
    using System;
    using System.Threading;
    using MailKit.Net.Imap;
    using MailKit.Security;
    using OfficeSuite.Framework;
    using OfficeSuite.Mail.Common;
    using OfficeSuite.Mail.Common.Enums;
    using OfficeSuite.Mail.Core.Interfaces;
    using OfficeSuite.Organizer.Configuration;
    using OfficeSuite.Organizer.Core.Enums;
    using OfficeSuite.Organizer.Core.EventArguments;
    using OfficeSuite.Organizer.Core.ServiceInterfaces;

    public abstract class ImapConnectionBase : ImapClient, IInboundConnection, IConnectionStatus
    {
        private readonly IGlobalSettings settings;
        protected readonly IAccountSettingsService accountSettingsService;
        protected ILogger Logger { get; set; }
        /// <summary>
        /// Guards the status field and the change-event delegate, for both the property and the
        /// custom event accessors.
        /// </summary>
        private object statusLock = new object();

        public ImapConnectionBase(
            ILogger logger,
            IGlobalSettings settings,
            IAccountSettingsService accountSettingsService,
            string logFilePrefix = null)
        {
            this.Logger = logger;
            this.settings = settings;
            this.accountSettingsService = accountSettingsService;
        }

        /// <summary>
        /// Formats the text log file name.
        /// </summary>
        private static string GetLogFileName(IAccountSettingsService accountSettingsService, IGlobalSettings settings, string logFilePrefix)
        {
            // With prefix "sync" the name becomes "<logs dir>/sync-<mail address>-<ticks>.log". A
            // null or empty prefix drops both the prefix and its dash.
            var prefix = !string.IsNullOrEmpty(logFilePrefix) ? logFilePrefix + "-" : "";
            return settings.ImapLogsDirectory + string.Format("/{0}{1}-{2}.log", prefix, accountSettingsService.GetValue<string>(MailAccountSettingsDefinitions.MailAddress), DateTime.Now.Ticks);
        }

        /// <summary>
        /// Connects to the remote IMAP server using the specified connection options.
        /// </summary>
        public override void Connect(string host, int port = 0, SecureSocketOptions options = SecureSocketOptions.Auto, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Removing before adding keeps each handler attached only once when Connect is called
            // again on the same instance. Otherwise every reconnect would run the handlers one
            // more time per event.
            Disconnected -= ImapClientDisconnected;
            Authenticated -= ImapClientAuthenticated;
            Connected -= ImapClientConnected;
            Disconnected += ImapClientDisconnected;
            Authenticated += ImapClientAuthenticated;
            Connected += ImapClientConnected;
            // Forcing Disconnected before connecting ensures that the Connected event raised
            // during base.Connect is seen as a real change and fires ConnectionStatusChanged.
            Status = RemoteConnectionStatus.Disconnected;

            ResetServerCapabilities();
            base.Connect(host, port, options, cancellationToken);
            UpdateServerCapabilities();
        }

        /// <summary>
        /// Authenticate to the server
        /// </summary>
        public override void Authenticate(MailKit.Security.SaslMechanism mechanism, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Flags are cleared first, so a failed authentication leaves None rather than the
            // flags from before login.
            ResetServerCapabilities();
            base.Authenticate(mechanism, cancellationToken);
            UpdateServerCapabilities();
        }

        #region IConnectionStatus Members

        private void ImapClientConnected(object sender, EventArgs e)
        {
            Status = RemoteConnectionStatus.Connected;
        }

        private void ImapClientDisconnected(object sender, EventArgs e)
        {
            Status = RemoteConnectionStatus.Disconnected;
        }

        private void ImapClientAuthenticated(object sender, EventArgs e)
        {
            Status = RemoteConnectionStatus.Authenticated;
        }

        /// <summary>
        /// IMAP connection session status
        /// </summary>
		/// <remarks>This class is thread safe.</remarks>
        public RemoteConnectionStatus Status
        {
            get
            {
				lock (statusLock) {
					return status;
				}
            }
            set
            {
                // This check reads status outside the lock as a quick test; it is repeated under
                // the lock so that only one concurrent setter applies a given change.
                if (status != value)
                {
                    ConnectionStatusEventArgs e;
					// The handler is copied under the lock and invoked after the lock is released.
					// Subscribers therefore run without holding statusLock, and other threads
					// reading Status are not blocked while they run.
					EventHandler<ConnectionStatusEventArgs> ev = null;
					lock (statusLock) {
						if (status == value)
							return;
						e = new ConnectionStatusEventArgs { OldStatus = status };
						status = value;
						e.NewStatus = value;
                        ev = connectionStatusChanged;
					}
                    if (ev != null)
					ev(this, e);

                    Logger.Log(LogType.Development, $"ImapConnection.Status changed: {status}");
                }
            }
        }

        // event implementation for thread safeness
        public event EventHandler<ConnectionStatusEventArgs> ConnectionStatusChanged {
			// Using the same lock as the setter keeps subscribe and unsubscribe from interleaving
			// with the setter's snapshot of the delegate.
			add {
				lock (statusLock) {
					connectionStatusChanged += value;
				}
			}
			remove {
				lock (statusLock) {
					connectionStatusChanged -= value;
				}
			}
        }

		private RemoteConnectionStatus status;
		private EventHandler<ConnectionStatusEventArgs> connectionStatusChanged;

        /// <summary>
        /// Calls the base Disconnect with quit set to true, which sends LOGOUT first. Nothing is
        /// done when the client is not connected.
        /// </summary>
        public void Disconnect()
        {
            if (this.IsConnected)
            {
                Disconnect(true);
            }
        }

        #endregion

        public MailCapabilities ServerCapabilities { get; private set; }

        /// <summary>
        /// Only the Gmail extension is mapped; a server without it yields None.
        /// </summary>
        private void UpdateServerCapabilities()
        {
            var newServerCapabilities = MailCapabilities.None;

            if (this.Capabilities.HasFlag(MailKit.Net.Imap.ImapCapabilities.GMailExt1))
            {
                newServerCapabilities |= MailCapabilities.IsGmail;
            }

            this.ServerCapabilities = newServerCapabilities;
        }

        private void ResetServerCapabilities()
        {
            this.ServerCapabilities = MailCapabilities.None;
        }
    }
}
