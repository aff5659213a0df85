/*
 * Request that fetches an iCalendar file with a plain HTTP GET and has no request body.
 */
using OfficeSuite.Protocols.Http;
using System;
using System.Net.Http;

namespace OfficeSuite.Protocols.Http.Dav.Communication.Get
{
    public class iCalendarFileDownloadRequest : HttpRequest<iCalendarFile>
    {
        public iCalendarFileDownloadRequest(Uri uri) : base(uri)
        {
        }

        public override HttpMethod HttpMethod { get; } = HttpMethod.Get;
    }
}
