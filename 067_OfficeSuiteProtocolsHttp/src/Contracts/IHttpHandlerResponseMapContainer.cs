using System;

namespace OfficeSuite.Protocols.Http.Contracts;

public interface IHttpHandlerResponseMapContainer
{
    /// <summary>
    /// Retrieves the handler type from the mapping for the given response type.
    /// </summary>
    /// <returns>
    /// The handler type that is associated to that response type in the
    /// map. If the response type does not exist in the map, the method will
    /// return null.
    /// </returns>
    Type? GetHandlerForResponse(Type responseType);

    /// <summary>
    /// The constraints tie request, handler and result to the same TResult so a mismatched handler
    /// fails at compile time.
    /// </summary>
    IHttpHandlerResponseMapContainer Register<THttpRequest, THttpRequestHandler, TResult>()
        where THttpRequest : IHttpRequest<TResult>
        where THttpRequestHandler : IHttpRequestHandler<TResult>;
}
