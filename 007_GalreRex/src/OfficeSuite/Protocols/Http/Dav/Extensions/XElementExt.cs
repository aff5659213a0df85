using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace OfficeSuite.Protocols.Http.Dav.Extensions;

/// <summary>
/// Finds child elements by local name alone, whatever namespace or prefix the server gave them.
/// </summary>
internal static class XElementExt
{
	public static IEnumerable<XElement> LocalNameElements(this XElement element, string localName, StringComparison comparison)
	{
		return element?.Elements().Where(e => string.Equals(e.Name.LocalName, localName, comparison)) ?? Enumerable.Empty<XElement>();
	}

	/// <summary>
	/// The first matching child, or null when there is none (or no element to search).
	/// </summary>
	public static XElement LocalNameElement(this XElement element, string localName, StringComparison comparison)
	{
		return element.LocalNameElements(localName, comparison).FirstOrDefault();
	}

	public static string GetValueOrNull(this XElement element)
	{
		return element?.Value;
	}
}
