using System.Collections.Generic;
using System.Linq;

namespace OfficeSuite.Protocols.Http.Dav.Domain.Parsers;

/// <summary>
/// The multistatus reply to a PROPPATCH: the status the server gave each property.
/// </summary>
public class ProppatchResponse(int statusCode, string description, IEnumerable<CalDavPropertyStatus> propertyStatuses)
	: CalDavResponse(statusCode, description)
{
	public IReadOnlyCollection<CalDavPropertyStatus> PropertyStatuses { get; } = propertyStatuses.ToList();
}
