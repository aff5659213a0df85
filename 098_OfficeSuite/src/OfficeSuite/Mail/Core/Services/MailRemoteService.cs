using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.Mail.Core.Commands;
using OfficeSuite.Mail.Core.ServiceInterfaces;
using OfficeSuite.Mail.Core.Smtp.Commands;
using OfficeSuite.Mail.Storage.Data;
using OfficeSuite.Mail.Storage.Entities;
using ExecutionPriority = OfficeSuite.Organizer.Core.Enums.ExecutionPriority;

namespace OfficeSuite.Mail.Core.Services
{
    /// <summary>
    /// The account's server work as commands: folder and message work goes to the inbound spooler, the outbox to the
    /// outbound spooler. Each call completes when its spooler has run the command.
    /// </summary>
    internal class MailRemoteService : IRemoteService
    {
        private readonly IInboundSpooler inboundSpooler;
        private readonly IOutboundSpooler outboundSpooler;
        private readonly IMailAccountDbContext mailAccountDbContext;

        public MailRemoteService(IInboundSpooler inboundSpooler, IOutboundSpooler outboundSpooler, IMailAccountDbContext mailAccountDbContext)
        {
            this.inboundSpooler = inboundSpooler;
            this.outboundSpooler = outboundSpooler;
            this.mailAccountDbContext = mailAccountDbContext;
        }

        public Task ExecuteCommandsQueueAsync(ExecutionPriority executionPriority, CancellationToken cancellationToken) =>
            inboundSpooler.ExecuteCommandAsync(new ExecuteDependentQueueCommand(), executionPriority, cancellationToken);

        public Task SyncDirtyFoldersClientToServerAsync(ExecutionPriority executionPriority, CancellationToken cancellationToken) =>
            Task.WhenAll(mailAccountDbContext.MailMessageSummaries.GetDirtyFolderIds()
                .Select(folderId => SyncFolderClientToServerAsync(folderId, executionPriority, cancellationToken)));

        public Task SyncFolderClientToServerAsync(ulong folderId, ExecutionPriority executionPriority, CancellationToken cancellationToken) =>
            inboundSpooler.ExecuteCommandAsync(new SyncFolderClientToServerCommand((int)folderId), executionPriority, cancellationToken);

        public Task OpenFolderAsync(ulong folderId, CancellationToken cancellationToken) =>
            inboundSpooler.ExecuteCommandAsync(new OpenFolderCommand((int)folderId), ExecutionPriority.HighUI, cancellationToken);

        public Task SendOutboxMessagesAsync(CancellationToken cancellationToken) =>
            outboundSpooler.ExecuteCommandAsync(new SendOutboxMessagesCommand(), ExecutionPriority.Foreground, cancellationToken);

        public Task SyncFolderTreeAsync(ExecutionPriority executionPriority, bool allowReprioritization, CancellationToken cancellationToken) =>
            inboundSpooler.ExecuteCommandAsync(new SyncFolderTreeCommand(true), executionPriority, cancellationToken);

        public Task DownloadMessageAsync(ulong folderId, ulong messageId, string filePath, CancellationToken cancellationToken) =>
            inboundSpooler.ExecuteCommandAsync(new DownloadMessageCommand((long)messageId, filePath), ExecutionPriority.HighUI, cancellationToken);

        /// <summary>
        /// A sync asked for at UI priority or above counts as one the user triggered.
        /// </summary>
        public Task SyncFolderServerToClientAsync(ulong folderId, ExecutionPriority executionPriority, CancellationToken cancellationToken) =>
            inboundSpooler.ExecuteCommandAsync(new SyncFolderServerToClientCommand((int)folderId, executionPriority >= ExecutionPriority.HighUI), executionPriority, cancellationToken);

        public Task DownloadMessagePartContentAsync(ulong folderId, ulong messagePartId, ExecutionPriority executionPriority, CancellationToken cancellationToken) =>
            inboundSpooler.ExecuteCommandAsync(new DownloadMessagePartContentCommand(folderId, messagePartId), executionPriority, cancellationToken);

        public Task<Quota> GetQuota(ExecutionPriority executionPriority, CancellationToken cancellationToken) =>
            inboundSpooler.ExecuteCommandAsync<GetQuotaCommand, Quota>(new GetQuotaCommand(), executionPriority, cancellationToken);

        public Task<IReadOnlyList<MailAddress>> SearchMailAddressesAsync(string searchText, ExecutionPriority executionPriority, CancellationToken cancellationToken) =>
            inboundSpooler.ExecuteCommandAsync<SearchMailAddressesCommand, IReadOnlyList<MailAddress>>(new SearchMailAddressesCommand(searchText), executionPriority, cancellationToken);
    }
}
