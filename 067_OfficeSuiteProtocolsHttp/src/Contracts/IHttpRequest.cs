/*
 * Non-generic request description: method, target URI, and a hook that fills in a request message.
 */
using System;
using System.Net.Http;

namespace OfficeSuite.Protocols.Http.Contracts;

public interface IHttpRequest
{
    HttpMethod HttpMethod { get; }
    Uri Uri { get; }
    void Configure(HttpRequestMessage request);
}
