/*
 * Synchronizes a folder hierarchy of remote-id folders, taking separate graceful and shutdown
 * cancellation tokens.
 */
using System.Threading.Tasks;

namespace OfficeSuite.Organizer.Core.Interfaces
{
    public interface IFolderHierarchySynchronizer<TFolder> where TFolder : Common.Interfaces.IHasRemoteId
    {
        Task SynchronizeAsync(System.Threading.CancellationToken gracefulToken, System.Threading.CancellationToken shutdownToken);
    }
}
