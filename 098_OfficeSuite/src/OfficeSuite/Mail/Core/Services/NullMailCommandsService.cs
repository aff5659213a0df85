using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.Mail.Core.ServiceInterfaces;
using OfficeSuite.Mail.Storage.Entities;
using ExecutionPriority = OfficeSuite.Organizer.Core.Enums.ExecutionPriority;

namespace OfficeSuite.Mail.Core.Services
{
    /// <summary>
    /// The server work of an account without a server (local and temporary accounts): every call completes at once,
    /// with no quota and no addresses found.
    /// </summary>
    internal class NullMailCommandsService : IRemoteService
    {
        public Task ExecuteCommandsQueueAsync(ExecutionPriority executionPriority, CancellationToken cancellationToken) => Task.CompletedTask;

        public Task SyncDirtyFoldersClientToServerAsync(ExecutionPriority executionPriority, CancellationToken cancellationToken) => Task.CompletedTask;

        public Task SyncFolderClientToServerAsync(ulong folderId, ExecutionPriority executionPriority, CancellationToken cancellationToken) => Task.CompletedTask;

        public Task OpenFolderAsync(ulong folderId, CancellationToken cancellationToken) => Task.CompletedTask;

        public Task SendOutboxMessagesAsync(CancellationToken cancellationToken) => Task.CompletedTask;

        public Task SyncFolderTreeAsync(ExecutionPriority executionPriority, bool allowReprioritization, CancellationToken cancellationToken) => Task.CompletedTask;

        public Task DownloadMessageAsync(ulong folderId, ulong messageId, string filePath, CancellationToken cancellationToken) => Task.CompletedTask;

        public Task SyncFolderServerToClientAsync(ulong folderId, ExecutionPriority executionPriority, CancellationToken cancellationToken) => Task.CompletedTask;

        public Task DownloadMessagePartContentAsync(ulong folderId, ulong messagePartId, ExecutionPriority executionPriority, CancellationToken cancellationToken) => Task.CompletedTask;

        public Task<Quota> GetQuota(ExecutionPriority executionPriority, CancellationToken cancellationToken) => Task.FromResult<Quota>(null);

        public Task<IReadOnlyList<MailAddress>> SearchMailAddressesAsync(string searchText, ExecutionPriority executionPriority, CancellationToken cancellationToken) =>
            Task.FromResult<IReadOnlyList<MailAddress>>(new MailAddress[0]);
    }
}
