/*
 * Keeps an ordered list of result-type-to-handler-type pairs; Register appends a pair and returns
 * the container for chaining, and lookups scan the list for the first match.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OfficeSuite.Protocols.Http.Contracts;

namespace OfficeSuite.Protocols.Http;

internal class HttpHandlerResponseMapContainer : IHttpHandlerResponseMapContainer
{
    private readonly List<HttpHandlerResponseMap> handlerResponseMap = [];

    public Type? GetHandlerForResponse(Type responseType) =>
        handlerResponseMap.FirstOrDefault(r => r.ResponseType == responseType)?.HandlerType;

    public IHttpHandlerResponseMapContainer Register<THttpRequest, THttpRequestHandler, TResult>() where THttpRequest : IHttpRequest<TResult>
        where THttpRequestHandler : IHttpRequestHandler<TResult>
    {
        var pair = new HttpHandlerResponseMap(typeof(THttpRequestHandler), typeof(TResult));
        handlerResponseMap.Add(pair);
        return this;
    }
}
