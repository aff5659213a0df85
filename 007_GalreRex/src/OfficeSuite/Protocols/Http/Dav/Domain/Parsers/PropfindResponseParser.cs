using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using OfficeSuite.Protocols.Http.Dav.Extensions;
using CalendarComponents = OfficeSuite.Calendar.Domain.CalendarComponents;
using OfficeSuite.Organizer.Common;
using GalreRex.Dav.Domain.Enums;
using static OfficeSuite.Protocols.Http.Dav.Domain.Parsers.PropertyValueParser;

namespace OfficeSuite.Protocols.Http.Dav.Domain.Parsers;

/// <summary>
/// Reads a PROPFIND or REPORT multistatus into one resource a response element, filled from the
/// properties that the server found (those of a 2xx propstat); the others keep their defaults.
/// </summary>
internal class PropfindResponseParser(LockResponseParser lockResponseParser) : IResponseParser<PropfindResponse>
{
	private const StringComparison Comparison = StringComparison.OrdinalIgnoreCase;

	public PropfindResponse Parse(string response, int statusCode, string description)
	{
		var root = XDocumentExt.TryParse(response)?.Root;
		if (root == null)
		{
			return new PropfindResponse(statusCode, description);
		}

		return new PropfindResponse(statusCode, description, root.LocalNameElements("response", Comparison).Select(ParseResource).ToList());
	}

	private CalDavResource ParseResource(XElement xresponse)
	{
		var properties = xresponse.LocalNameElements("propstat", Comparison)
			.Where(propstat => ParseStatus(propstat.LocalNameElement("status", Comparison)).StatusCode is >= 200 and <= 299)
			.SelectMany(propstat => propstat.LocalNameElement("prop", Comparison)?.Elements() ?? Enumerable.Empty<XElement>())
			.ToList();
		XElement Find(XName name) => properties.FirstOrDefault(p => p.Name == name);

		var builder = new CalDavResource.Builder()
			.WithUri(xresponse.LocalNameElement("href", Comparison).GetValueOrNull()?.Trim())
			.WithETag(ParseString(Find(Protocol.Dav.GetETag)))
			.WithContentType(ParseString(Find(Protocol.Dav.GetContentType)))
			.WithDisplayName(ParseString(Find(Protocol.Dav.DisplayName)))
			.WithCTag(ParseString(Find(Protocol.CalendarServer.GetCTag)))
			.WithResourceClass(ParseString(Find(Protocol.TwistedMatrix.ResourceClass)))
			.WithCalendarData(ParseString(Find(Protocol.CalDav.CalendarData)))
			.WithAddressData(ParseString(Find(Protocol.CardDav.AddressData)))
			.WithCalendarDesciption(ParseString(Find(Protocol.CalDav.CalendarDescription)))
			.WithCalendarColor(ParseString(Find(Protocol.iCal.CalendarColor)))
			.WithCalendarOrder(ParseString(Find(Protocol.iCal.CalendarOrder)))
			.WithCalendarTimeZone(ParseString(Find(Protocol.CalDav.CalendarTimeZone)))
			.WithXmppUri(ParseString(Find(Protocol.CalendarServer.XmppUri)))
			.WithCurrentUserPrincipal(ParseHref(Find(Protocol.Dav.CurrentUserPrincipal)))
			.WithPrincipalUrl(ParseHref(Find(Protocol.Dav.PrincipalUrl)))
			.WithPrincipalCollectionSet(ParseHref(Find(Protocol.Dav.PrincipalCollectionSet)))
			.WithCalendarHomeSet(ParseHref(Find(Protocol.CalDav.CalendarHomeSet)))
			.WithCalendarUserAddressSet(ParseHref(Find(Protocol.CalDav.CalendarUserAddressSet)))
			.WithScheduleInboxUrl(ParseHref(Find(Protocol.CalDav.ScheduleInboxUrl)))
			.WithScheduleOutboxUrl(ParseHref(Find(Protocol.CalDav.ScheduleOutboxUrl)))
			.WithScheduleDefaultCalendarUrl(ParseHref(Find(Protocol.CalDav.ScheduleDefaultCalendarUrl)))
			.WithDropboxHomeUrl(ParseHref(Find(Protocol.CalendarServer.DropboxHomeUrl)))
			.WithAddressBookHomeSetUrl(ParseHref(Find(Protocol.CardDav.AddressbookHomeSet)))
			.WithResourceTypes(ParseFlags<ResourceTypes>(ChildNames(Find(Protocol.Dav.ResourceType))))
			// Each privilege element holds one privilege, e.g. <privilege><read/></privilege>.
			.WithPrivileges(ParseFlags<UserPrivileges>(
				Find(Protocol.Dav.CurrentUserPrivilegeSet)?.Elements().SelectMany(ChildNames) ?? Enumerable.Empty<string>()))
			.WithSupportedCalendarComponentSet(ParseFlags<CalendarComponents>(
				(Find(Protocol.CalDav.SupportedCalendarComponentSet)?.Elements() ?? Enumerable.Empty<XElement>()).Select(c => (string)c.Attribute("name"))))
			.WithScheduleTransparency(ParseFlags<EventTransparency>(ChildNames(Find(Protocol.CalDav.ScheduleCalendarTransparency))))
			// supported-report-set > supported-report > report > the report's element.
			.WithSupportedReportSet((Find(Protocol.Dav.SupportedReportSet)?.Descendants() ?? Enumerable.Empty<XElement>())
				.Where(e => e.Parent.Name.LocalName == "report").Select(e => e.Name.LocalName));

		var lockDiscovery = properties.FirstOrDefault(p => p.Name.LocalName == "lockdiscovery");
		if (lockDiscovery != null)
		{
			builder.WithActiveLocks(lockResponseParser.ParseActiveLocks(lockDiscovery));
		}

		return builder.Build();
	}
}
