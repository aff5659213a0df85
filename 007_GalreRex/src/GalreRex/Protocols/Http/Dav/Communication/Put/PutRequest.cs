/*
 * Uploads calendar data with PUT, sending the given text as a UTF-8 text/calendar body before the
 * base configuration runs; it shares its response type with contact uploads.
 */
using System;
using System.Net.Http;
using System.Text;

namespace OfficeSuite.Protocols.Http.Dav.Communication.Put;

public class PutRequest : HttpRequest<PutResponse>
{
    public override HttpMethod HttpMethod => HttpMethod.Put;
    public PutRequest(Uri uri, string content) : base(uri)
    {
        this.Content = content;
    }

    protected internal string Content { get; }

    public override void Configure(HttpRequestMessage request)
    {
        request.Content = new StringContent(Content, Encoding.UTF8, "text/calendar");
        base.Configure(request);
    }
}
