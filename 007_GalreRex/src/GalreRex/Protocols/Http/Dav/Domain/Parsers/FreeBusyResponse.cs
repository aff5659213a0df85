/*
 * Gives free-busy results their own response type. Every constructor passes its status code,
 * optional description and resources unchanged to PropfindResponse.
 */
using System.Collections.Generic;

namespace OfficeSuite.Protocols.Http.Dav.Domain.Parsers;

internal class FreeBusyResponse : PropfindResponse
{
	public FreeBusyResponse(int statusCode) : base(statusCode)
	{
	}

	public FreeBusyResponse(int statusCode, IEnumerable<CalDavResource> resources) : base(statusCode, resources)
	{
	}

	public FreeBusyResponse(int statusCode, string description) : base(statusCode, description)
	{
	}

	public FreeBusyResponse(int statusCode, string description, IEnumerable<CalDavResource> resources) : base(statusCode, description, resources)
	{
	}
}
