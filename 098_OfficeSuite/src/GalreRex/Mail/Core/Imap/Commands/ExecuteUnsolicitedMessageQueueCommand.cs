namespace OfficeSuite.Mail.Core.Imap.Commands
{
    using System.Threading;
    using OfficeSuite.Mail.Core.Interfaces;

    /// <summary>
    /// Takes in what the server reported unasked for one open folder (new, expunged or re-flagged messages): a NOOP
    /// lets the connection read the pending responses, which the folder records as its pending operations.
    /// </summary>
    internal class ExecuteUnsolicitedMessageQueueCommand : ImapCommand
    {
        private readonly RemoteFolder remoteFolder;
        private readonly ImapConnection imapConnection;

        public ExecuteUnsolicitedMessageQueueCommand(RemoteFolder remoteFolder, IInboundConnection inboundConnection)
            : base(inboundConnection)
        {
            this.remoteFolder = remoteFolder;
            this.imapConnection = (ImapConnection)inboundConnection;
        }

        public override object ExecuteInternal(CancellationToken gracefulToken, CancellationToken shutdownToken)
        {
            if (remoteFolder.IsOpen)
            {
                imapConnection.NoOp(shutdownToken);
            }

            return remoteFolder.Operations;
        }
    }
}
