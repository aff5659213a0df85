/*
 * Request that sends a bodiless OPTIONS call to find a resource's capabilities.
 */
using System;

namespace OfficeSuite.Protocols.Http.Dav.Communication.Options;

using System.Net.Http;

public class ResourceOptionsRequest : HttpRequest<ResourceOptions>
{
    public override HttpMethod HttpMethod { get; } = HttpMethod.Options;

    public ResourceOptionsRequest(Uri uri) : base(uri)
    {
    }
}
