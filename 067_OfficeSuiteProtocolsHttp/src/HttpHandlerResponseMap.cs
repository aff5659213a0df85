/*
 * Immutable pair linking a result type to the handler type registered for it.
 */
using System;

namespace OfficeSuite.Protocols.Http;

internal class HttpHandlerResponseMap
{
    public HttpHandlerResponseMap(Type handlerType, Type responseType)
    {
        HandlerType = handlerType;
        ResponseType = responseType;
    }

    internal Type HandlerType { get; }

    internal Type ResponseType { get; }
}
