/*
 * Immutable pair of an XML element name and its text value, with a readable ToString.
 */
using System.Xml.Linq;

namespace OfficeSuite.Protocols.Http.Dav.Domain.Parsers;

public class CalDavProperty(XName name, string value)
{
	public XName Name { get; } = name;

	public string Value { get; } = value;

	public override string ToString()
	{
		return $"{{ Name: {Name}, Value: {Value} }}";
	}
}
