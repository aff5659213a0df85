/*
 * Finds a CalDAV server URI for a non-empty domain by asking the WebDAV SRV lookup for the
 * resource name caldav.
 */
using System;
using OfficeSuite.Protocols.Http.Dav.Contracts;

namespace OfficeSuite.Protocols.Http.Dav.Lookup;

internal class CalDavSrvRecordSearchService(IWebDavSrvRecordSearchService srvSearchService) : ICalDavSrvRecordSearchService
{
	private readonly IWebDavSrvRecordSearchService srvSearchService = srvSearchService ?? throw new ArgumentNullException(nameof(srvSearchService));

	public bool TryGetCalDavUri(string domain, out Uri calDavUri)
	{
		if (string.IsNullOrEmpty(domain))
		{
			throw new ArgumentNullException(nameof(domain));
		}

		srvSearchService.TryGetWebDavResourceUri("caldav", domain, out calDavUri);

		// Success is read from the out URI, not from the delegate's return value.
		return calDavUri != null;
	}
}
