/*
 * Builds a service URI for a domain from DNS SRV records. It tries the secure record name before
 * the plain one and takes the first record of the first non-empty result.
 */
using System;
using System.Linq;
using GalreRex.Protocols.AutoDiscovery;
using OfficeSuite.Protocols.Http.Dav.Contracts;

namespace OfficeSuite.Protocols.Http.Dav.Lookup;

internal class WebDavSrvRecordSearchService(IDnsQueryService queryService) : IWebDavSrvRecordSearchService
{
	private readonly IDnsQueryService queryService = queryService ?? throw new ArgumentNullException(nameof(queryService));

	public bool TryGetWebDavResourceUri(string resource, string domain, out Uri resourceUri)
	{
		if (string.IsNullOrEmpty(resource))
		{
			throw new ArgumentNullException(nameof(resource));
		}

		if (string.IsNullOrEmpty(domain))
		{
			throw new ArgumentNullException(nameof(domain));
		}
		resourceUri = null;
		// For resource caldav and domain d, this queries _caldavs._tcp.d, and a hit yields an
		// https URI.
		var sRVRecordList = queryService.GetSRVRecordList($"_{resource}s._tcp.{domain}");
		if (sRVRecordList.Any())
		{
			resourceUri = new Uri($"https://{sRVRecordList.First()}");
			return true;
		}

		// The plain name _caldav._tcp.d yields an http URI. If both lookups are empty, resourceUri
		// stays null and false is returned.
		sRVRecordList = queryService.GetSRVRecordList($"_{resource}._tcp.{domain}");
		if (sRVRecordList.Any())
		{
			resourceUri = new Uri($"http://{sRVRecordList.First()}");
			return true;
		}

		return false;
	}
}
