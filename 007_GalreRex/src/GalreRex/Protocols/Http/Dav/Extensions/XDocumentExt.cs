/*
 * Parses XML text, returning null instead of throwing on any failure, including null input.
 */
using System.Xml.Linq;

namespace OfficeSuite.Protocols.Http.Dav.Extensions;

internal static class XDocumentExt
{
	public static XDocument TryParse(string text)
	{
		try
		{
			return XDocument.Parse(text);
		}
		catch
		{
			return null;
		}
	}
}
