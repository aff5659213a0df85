using System.Collections.Generic;
using System.Linq;

namespace OfficeSuite.Protocols.Http.Dav.Domain.Parsers;

/// <summary>
/// A multistatus reply: one resource a response element. The constructors without resources
/// leave the list empty, never null.
/// </summary>
public class PropfindResponse : CalDavResponse
{
	public PropfindResponse(int statusCode) : this(statusCode, null, Enumerable.Empty<CalDavResource>())
	{
	}

	public PropfindResponse(int statusCode, IEnumerable<CalDavResource> resources) : this(statusCode, null, resources)
	{
	}

	public PropfindResponse(int statusCode, string description) : this(statusCode, description, Enumerable.Empty<CalDavResource>())
	{
	}

	public PropfindResponse(int statusCode, string description, IEnumerable<CalDavResource> resources) : base(statusCode, description)
	{
		Resources = resources.ToList();
	}

	public IReadOnlyCollection<CalDavResource> Resources { get; }
}
