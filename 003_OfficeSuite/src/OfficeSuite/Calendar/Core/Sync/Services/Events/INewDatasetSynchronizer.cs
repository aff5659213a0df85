/*
 * Declares a cancellable async sync for a new dataset, given its component and folder ids.
 */
using System.Threading;
using System.Threading.Tasks;

namespace OfficeSuite.Calendar.Core.Sync.Services.Events
{
    public interface INewDatasetSynchronizer
    {
        Task Synchronize(string componentId, ulong folderId, CancellationToken cancellationToken);
    }
}
