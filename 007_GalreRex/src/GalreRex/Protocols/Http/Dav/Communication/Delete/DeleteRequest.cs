/*
 * Describes an HTTP DELETE request for the given URI, typed to DeleteResponse; Configure only runs
 * the base setup.
 */
using System.Net.Http;

namespace OfficeSuite.Protocols.Http.Dav.Communication.Delete;

public class DeleteRequest : HttpRequest<DeleteResponse>
{
    public DeleteRequest(System.Uri uri)
        : base(uri)
    {
    }

    public override HttpMethod HttpMethod => HttpMethod.Delete;

    public override void Configure(HttpRequestMessage request)
    {
        base.Configure(request);
    }
}
