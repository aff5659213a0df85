/*
 * Command service contract mirroring the executor's folder and sync calls, without the folder tree
 * sync; cancellation tokens default to none.
 */
using OfficeSuite.Organizer.Core.Enums;
using System.Threading;
using System.Threading.Tasks;

namespace OfficeSuite.Organizer.Core.ServiceInterfaces
{
    public interface ICommandsService
    {
        Task ExecuteFolderCommandsAsync(ulong folderId, CancellationToken cancellationToken = default);

        /// <summary>
        /// Overload without a folder id; backgroundPriority defaults to false, so a background run
        /// must be asked for explicitly.
        /// </summary>
        Task SyncClientToServerAsync(CancellationToken cancellationToken = default, bool backgroundPriority = false);
        
        Task SyncClientToServerAsync(ulong folderId, CancellationToken cancellationToken = default);
        Task ExecuteOpenFolderAsync(ulong folderId, CancellationToken cancellationToken = default);
        Task ExecuteSyncFolderServerToClientAsync(ulong folderId, ExecutionPriority executionPriority, CancellationToken cancellationToken = default);
        Task ExecuteSyncFolderClientToServerAsync(ulong folderId, ExecutionPriority executionPriority, CancellationToken cancellationToken = default);
    }
}
