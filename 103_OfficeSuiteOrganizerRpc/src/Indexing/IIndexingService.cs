/*
 * Contract for one request-response exchange: an IndexingRequest goes in and an IndexingResponse
 * comes back.
 */
using System.Threading.Tasks;

namespace OfficeSuite.Organizer.Rpc.Indexing
{
    public interface IIndexingService
    {
        Task<IndexingResponse> ProcessRequestAsync(IndexingRequest input);
    }
}
