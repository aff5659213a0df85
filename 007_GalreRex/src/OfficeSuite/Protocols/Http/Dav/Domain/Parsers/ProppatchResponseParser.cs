using System;
using System.Linq;
using System.Xml.Linq;
using OfficeSuite.Protocols.Http.Dav.Extensions;

namespace OfficeSuite.Protocols.Http.Dav.Domain.Parsers;

/// <summary>
/// Gives each property of a PROPPATCH multistatus the status of the propstat that holds it.
/// </summary>
internal class ProppatchResponseParser : IResponseParser<ProppatchResponse>
{
	private const StringComparison Comparison = StringComparison.OrdinalIgnoreCase;

	public ProppatchResponse Parse(string response, int statusCode, string description)
	{
		var statuses = XDocumentExt.TryParse(response)?.Root
			.LocalNameElements("response", Comparison)
			.SelectMany(r => r.LocalNameElements("propstat", Comparison))
			.SelectMany(propstat =>
			{
				var (code, text) = PropertyValueParser.ParseStatus(propstat.LocalNameElement("status", Comparison));
				return (propstat.LocalNameElement("prop", Comparison)?.Elements() ?? Enumerable.Empty<XElement>())
					.Select(p => new CalDavPropertyStatus(p.Name, code, text));
			});

		return new ProppatchResponse(statusCode, description, statuses ?? Enumerable.Empty<CalDavPropertyStatus>());
	}
}
