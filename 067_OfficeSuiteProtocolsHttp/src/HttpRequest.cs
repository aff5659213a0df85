/*
 * Base for typed requests: subclasses pick the method, and Configure copies method and URI onto
 * the message.
 */
using System;
using System.Net.Http;
using OfficeSuite.Protocols.Http.Contracts;

namespace OfficeSuite.Protocols.Http;

[System.Diagnostics.DebuggerDisplay("{HttpMethod} {Uri}")]
public abstract class HttpRequest<TResponse> : IHttpRequest<TResponse>, IHttpRequest
{
    protected HttpRequest(Uri uri)
    {
        Uri = uri;
    }

    public Uri Uri { get; }

    public abstract HttpMethod HttpMethod { get; }

    /// <summary>
    /// Overrides that skip this base leave method and URI unset on the message.
    /// </summary>
    public virtual void Configure(HttpRequestMessage request)
    {
        request.Method = HttpMethod;
        request.RequestUri = Uri;
    }
}
