/*
 * Answers every DELETE reply with an empty DeleteResponse, never reading the message's status or
 * body.
 */
using System.Net.Http;
using System.Threading.Tasks;

namespace OfficeSuite.Protocols.Http.Dav.Communication.Delete;

internal class DeleteRequestHandler : CalDavRequestHandler<DeleteResponse>
{
    public override Task<DeleteResponse> Handle(HttpResponseMessage response)
        => Task.FromResult(new DeleteResponse());
}
