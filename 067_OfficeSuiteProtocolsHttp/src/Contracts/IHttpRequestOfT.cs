namespace OfficeSuite.Protocols.Http.Contracts;

/// <summary>
/// A request whose reply is read as TResponse: the executor picks the handler registered for
/// that response type.
/// </summary>
public interface IHttpRequest<TResponse> : IHttpRequest
{
}
