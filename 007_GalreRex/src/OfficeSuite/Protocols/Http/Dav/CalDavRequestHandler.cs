using System.Net.Http;
using System.Threading.Tasks;
using OfficeSuite.Protocols.Http.Contracts;

namespace OfficeSuite.Protocols.Http.Dav;

/// <summary>
/// Turns a WebDAV reply into the result of its request; the executor picks it by that result type.
/// </summary>
public abstract class CalDavRequestHandler<T> : IHttpRequestHandler<T>
{
	public abstract Task<T> Handle(HttpResponseMessage response);
}
