/*
 * Contracts mapping a domain, plus a resource for WebDAV, to a URI, reporting success by bool.
 */
using System;

namespace OfficeSuite.Protocols.Http.Dav.Contracts;

public interface ICalDavSrvRecordSearchService
{
    bool TryGetCalDavUri(string domain, out Uri calDavUri);
}

public interface IWebDavSrvRecordSearchService
{
    bool TryGetWebDavResourceUri(string resource, string domain, out Uri resourceUri);
}
