/*
 * Contract for folder commands and client/server synchronization as awaitable tasks, each taking
 * an optional CancellationToken. Most methods target one folder by integer id, while one
 * SyncClientToServerAsync overload takes no folder id. A backgroundPriority flag, false by
 * default, is offered on three of the methods.
 */
using System.Threading;
using System.Threading.Tasks;

namespace OfficeSuite.Organizer.Core.ServiceInterfaces
{
    public interface ICommandsServiceFixit
    {
        Task ExecuteFolderCommandsAsync(int folderId, CancellationToken cancellationToken = default);

        /// <summary>
        /// A call with no arguments binds to this overload, because the other
        /// SyncClientToServerAsync overload requires an int folder id.
        /// </summary>
        Task SyncClientToServerAsync(CancellationToken cancellationToken = default, bool backgroundPriority = false);

        Task SyncClientToServerAsync(int folderId, CancellationToken cancellationToken = default);

        Task ExecuteOpenFolderAsync(int folderId, CancellationToken cancellationToken = default);

        Task ExecuteSyncFolderServerToClientAsync(
            int folderId,
            CancellationToken cancellationToken = default,
            bool backgroundPriority = false);

        Task ExecuteSyncFolderClientToServerAsync(
            int folderId,
            CancellationToken cancellationToken = default,
            bool backgroundPriority = false);
    }
}
