/*
 * Result for requests where only the HTTP status code matters.
 */
using System.Net;

namespace OfficeSuite.Protocols.Http;

public class BlankResponse
{
    public HttpStatusCode StatusCode { get; set; }
}
