/*
 * Free/busy query sent by POST with the caller's iCalendar text as the body, encoded as UTF-8 with
 * content type text/calendar.
 */
using System;
using System.Collections.Generic;

namespace OfficeSuite.Protocols.Http.Dav.Communication.Post;

using System.Net.Http;
using System.Text;

public class FreeBusyRequest : HttpRequest<IEnumerable<FreeBusyData>>
{
    private readonly string freeBusyRequest;

    public FreeBusyRequest(Uri uri, string freeBusyRequest) : base(uri)
    {
        this.freeBusyRequest = freeBusyRequest;
    }

    public override HttpMethod HttpMethod => HttpMethod.Post;

    public override void Configure(HttpRequestMessage request)
    {
        // The base configuration runs first, then the body is attached to the request.
        base.Configure(request);
        request.Content = new StringContent(this.freeBusyRequest, Encoding.UTF8, "text/calendar");
    }
}
