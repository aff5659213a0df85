/*
 * Converts a received HTTP response message into a typed result, possibly null.
 */
using System.Net.Http;
using System.Threading.Tasks;

namespace OfficeSuite.Protocols.Http.Contracts;

public interface IHttpRequestHandler<TResponse>
{
    Task<TResponse?> Handle(HttpResponseMessage response);
}
