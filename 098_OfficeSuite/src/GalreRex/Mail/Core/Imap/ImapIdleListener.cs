namespace OfficeSuite.Mail.Core.Imap
{
    using System;
    using System.Threading;
    using MailKit;
    using MailKit.Net.Imap;
    using OfficeSuite.Framework;
    using OfficeSuite.Mail.Core.Interfaces;
    using OfficeSuite.Mail.Storage.Data;

    /// <summary>
    /// Keeps the account's IMAP connection in IDLE on one folder; a change that the server pushes ends the idle and
    /// queues the folder to the spooler (asked for when it is needed: the spooler itself holds this listener).
    /// </summary>
    internal class ImapIdleListener : IIdleListener
    {
        private readonly ImapConnection imapConnection;
        private readonly IMailAccountDbContext mailAccountDbContext;
        private readonly Func<IUnsolicitedMessageQueueDispatcher> dispatcher;
        private readonly ILogger logger;

        public ImapIdleListener(IInboundConnection inboundConnection, IMailAccountDbContext mailAccountDbContext, Func<IUnsolicitedMessageQueueDispatcher> dispatcher, ILogger logger)
        {
            this.imapConnection = (ImapConnection)inboundConnection;
            this.mailAccountDbContext = mailAccountDbContext;
            this.dispatcher = dispatcher;
            this.logger = logger;
        }

        public bool StartListening(int idleFolderId, CancellationToken gracefulCancellation, CancellationToken shutdownCancellation)
        {
            if (!imapConnection.Capabilities.HasFlag(ImapCapabilities.Idle))
            {
                return false;
            }

            var remoteName = mailAccountDbContext.Folders.Find((ulong)idleFolderId)?.RemoteName;

            if (!(remoteName != null && imapConnection.GetFolder(remoteName) is RemoteFolder remoteFolder))
            {
                return false;
            }

            if (!remoteFolder.IsOpen)
            {
                remoteFolder.Open(FolderAccess.ReadWrite, shutdownCancellation);
            }

            using (var done = CancellationTokenSource.CreateLinkedTokenSource(gracefulCancellation))
            {
                void OnChanged(object sender, System.EventArgs e) => done.Cancel();

                remoteFolder.CountChanged += OnChanged;
                remoteFolder.MessageFlagsChanged += OnChanged;
                remoteFolder.MessageExpunged += OnChanged;
                try
                {
                    imapConnection.Idle(done.Token, shutdownCancellation);
                }
                finally
                {
                    remoteFolder.CountChanged -= OnChanged;
                    remoteFolder.MessageFlagsChanged -= OnChanged;
                    remoteFolder.MessageExpunged -= OnChanged;
                }
            }

            if (remoteFolder.Operations != FolderPendingOperations.None)
            {
                logger.Log(LogType.Development, $"ImapIdleListener: {remoteFolder.FullName} changed on the server");
                dispatcher().Post(remoteFolder);
            }

            return true;
        }
    }
}
