/*
 * Contract for running folder and synchronization commands asynchronously, with folders addressed
 * by numeric id and every call taking a cancellation token that defaults to none.
 */
using OfficeSuite.Organizer.Core.Enums;
using System.Threading;
using System.Threading.Tasks;

namespace OfficeSuite.Organizer.Core.Interfaces
{
    public interface ICommandsExecutor
    {
        Task ExecuteFolderCommandsAsync(ulong folderId, CancellationToken cancellationToken = default);

        /// <summary>
        /// Overload without a folder id; backgroundPriority defaults to false, so callers must opt
        /// in to a background run.
        /// </summary>
        Task SyncClientToServerAsync(CancellationToken cancellationToken = default, bool backgroundPriority = false);

        Task SyncClientToServerAsync(ulong folderId, CancellationToken cancellationToken = default);

        Task SyncFolderTreeAsync(ExecutionPriority executionPriority, bool allowReprioritization, CancellationToken cancellationToken = default);

        Task ExecuteOpenFolderAsync(ulong folderId, CancellationToken cancellationToken = default);

        Task ExecuteSyncFolderServerToClientAsync(ulong folderId, ExecutionPriority executionPriority, CancellationToken cancellationToken = default);

        Task ExecuteSyncFolderClientToServerAsync(ulong folderId, ExecutionPriority executionPriority, CancellationToken cancellationToken = default);
    }
}
