/*
 * Declares the server-facing operations: running the queued commands, syncing folders and the
 * folder tree, sending the outbox, downloading messages and parts, and querying quota and
 * addresses. Every method returns a Task and takes a CancellationToken; all but OpenFolderAsync,
 * SendOutboxMessagesAsync and DownloadMessageAsync also take an ExecutionPriority.
 */
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Organizer.Core.Enums;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace OfficeSuite.Mail.Core.ServiceInterfaces;

public interface IRemoteService
{
    Task ExecuteCommandsQueueAsync(ExecutionPriority executionPriority, CancellationToken cancellationToken);

    Task SyncDirtyFoldersClientToServerAsync(ExecutionPriority executionPriority, CancellationToken cancellationToken);

    Task SyncFolderClientToServerAsync(ulong folderId, ExecutionPriority executionPriority, CancellationToken cancellationToken);

    Task OpenFolderAsync(ulong folderId, CancellationToken cancellationToken);

    Task SendOutboxMessagesAsync(CancellationToken cancellationToken);

    Task SyncFolderTreeAsync(ExecutionPriority executionPriority, bool allowReprioritization, CancellationToken cancellationToken);

    Task DownloadMessageAsync(ulong folderId, ulong messageId, string filePath, CancellationToken cancellationToken);

    /// <summary>
    /// Has the same signature as SyncFolderClientToServerAsync, so only the method name sets the
    /// direction.
    /// </summary>
    Task SyncFolderServerToClientAsync(ulong folderId, ExecutionPriority executionPriority, CancellationToken cancellationToken);

    Task DownloadMessagePartContentAsync(ulong folderId, ulong messagePartId, ExecutionPriority executionPriority, CancellationToken cancellationToken);

    Task<Quota> GetQuota(ExecutionPriority executionPriority, CancellationToken cancellationToken);

    Task<IReadOnlyList<MailAddress>> SearchMailAddressesAsync(string searchText, ExecutionPriority executionPriority, CancellationToken cancellationToken);
}
