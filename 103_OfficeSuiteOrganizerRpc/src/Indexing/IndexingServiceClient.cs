using System.Threading.Tasks;
using QuareFen.Ipc;

namespace OfficeSuite.Organizer.Rpc.Indexing
{
    /// <summary>
    /// The client end of the mail indexer's pipe: the server's name and serializer, one call a request.
    /// </summary>
    public class IndexingServiceClient : PipeClientBase<IIndexingService>, IIndexingService
    {
        public IndexingServiceClient(IUserPipeNameProvider userPipeNameProvider)
            : base(userPipeNameProvider.GetUserPipeName(IndexingServiceServer.Uri), IndexingServiceServer.CreateMessageSerializer())
        {
        }

        public Task<IndexingResponse> ProcessRequestAsync(IndexingRequest input)
        {
            return InvokeAsync(service => service.ProcessRequestAsync(input));
        }
    }
}
