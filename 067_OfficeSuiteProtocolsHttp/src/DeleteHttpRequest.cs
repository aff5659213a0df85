/*
 * A DELETE request to a fixed URI, typed to produce a BlankResponse.
 */
using System;
using System.Net.Http;

namespace OfficeSuite.Protocols.Http;

public class DeleteHttpRequest : HttpRequest<BlankResponse>
{
    public DeleteHttpRequest(Uri uri) : base(uri)
    {
    }

    public override HttpMethod HttpMethod => HttpMethod.Delete;
}
