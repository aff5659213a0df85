/*
 * Contract for supplying an HTTP authorization header value, such as Basic or Bearer.
 */
using System.Net.Http.Headers;

namespace OfficeSuite.Protocols.Http.Contracts;

public interface IAuthenticationProvider
{
    AuthenticationHeaderValue AuthenticationHeader { get; }
}
