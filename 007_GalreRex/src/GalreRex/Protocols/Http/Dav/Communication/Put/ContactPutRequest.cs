/*
 * Uploads a contact with PUT, sending the given text as a UTF-8 text/vcard body that is attached
 * before the base configuration runs on the same message.
 */
using System;
using System.Net.Http;
using System.Text;

namespace OfficeSuite.Protocols.Http.Dav.Communication.Put;

public class ContactPutRequest : HttpRequest<PutResponse>
{
    public override HttpMethod HttpMethod => HttpMethod.Put;

    public ContactPutRequest(Uri uri, string content) : base(uri)
    {
        this.Content = content;
    }

    protected string Content { get; }

    public override void Configure(HttpRequestMessage request)
    {
        request.Content = new StringContent(Content, Encoding.UTF8, "text/vcard");
        base.Configure(request);
    }
}
