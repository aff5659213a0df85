/*
 * Turns a free-busy XML reply into a FreeBusyResponse that holds one CalDavResource per response
 * element under the root. An empty body, or text that doesn't parse as XML, yields a response with
 * only status and description. Otherwise each element goes through ParseResource and
 * CreateResource, which read recipient, request status, calendar data and a hidden flag from its
 * direct children.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using OfficeSuite.Protocols.Http.Dav.Extensions;

namespace OfficeSuite.Protocols.Http.Dav.Domain.Parsers;

internal class FreeBusyResponseParser(LockResponseParser lockResponseParser) : IResponseParser<FreeBusyResponse>
{
	private readonly LockResponseParser _lockResponseParser = lockResponseParser;

	private static XElement FindProp(XName name, IEnumerable<XElement> properties)
	{
		// Compares full names including namespace, and yields null when no child matches.
		return properties.FirstOrDefault(x => x.Name.Equals(name));
	}

	private CalDavResource CreateResource(List<XElement> properties)
	{
		var builder = new CalDavResource.Builder()
			.WithRecipient(PropertyValueParser.ParseString(FindProp(Protocol.CalDav.Recipient, properties)))
			.WithRequestStatus(PropertyValueParser.ParseString(FindProp(Protocol.CalDav.RequestStatus, properties)))
			.WithCalendarData(PropertyValueParser.ParseString(FindProp(Protocol.CalDav.CalendarData, properties)));

		// Only a value above zero marks the resource hidden; otherwise the builder's default of
		// not hidden stays.
		var prop = FindProp("{DAV:}ishidden", properties);
		var isHidden = PropertyValueParser.ParseInteger(prop);
		if (isHidden > 0)
		{
			builder.IsHidden();
		}

		return builder.Build();
	}

	private CalDavResource ParseResource(XElement xresponse)
	{
		// Takes direct children only, so property elements nested deeper are not seen by FindProp.
		var properties = xresponse.Elements().ToList();

		var xrecipient = xresponse.LocalNameElement("recipient", StringComparison.OrdinalIgnoreCase).GetValueOrNull();

		return CreateResource(properties);
	}

	public FreeBusyResponse Parse(string response, int statusCode, string description)
	{
		if (string.IsNullOrEmpty(response))
		{
			return new FreeBusyResponse(statusCode, description);
		}

		var xdoc = XDocumentExt.TryParse(response);
		if (xdoc?.Root == null)
		{
			return new FreeBusyResponse(statusCode, description);
		}

		var resources = xdoc.Root
			.LocalNameElements("response", StringComparison.OrdinalIgnoreCase)
			.Select(ParseResource)
			.ToList();

		return new FreeBusyResponse(statusCode, description, resources);
	}
}
