/*
 * Declares two cancellable async downloads that take an event dataset and return one. Download and
 * UnsafeDownload share the same shape.
 */
using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.Calendar.Storage.Data;

namespace OfficeSuite.Calendar.Core.Sync.Protocols.Abstractions.Events
{
    public interface IDatasetDownloader
    {
        Task<EventDataset> Download(EventDataset dataset, CancellationToken cancellationToken);

        Task<EventDataset> UnsafeDownload(EventDataset dataset, CancellationToken cancellationToken);
    }
}
