/*
 * Fetches the properties of the calendars below a collection with one PROPFIND and turns each
 * returned resource into a ChildCalendar. ChildCalendarsRequest lists the property names to ask
 * for, and the base PropFindRequest sends them. ChildCalendarsRequestHandler then maps the parsed
 * PropfindResponse resource by resource. Most fields are copied as the parser produced them, but
 * the calendar order is parsed from text and the URI is decoded along the way.
 */
using CalendarComponents = OfficeSuite.Calendar.Domain.CalendarComponents;
using GalreRex.Dav.Domain.Enums;
using OfficeSuite.Organizer.Common;
using OfficeSuite.Protocols.Http.Dav.Domain;
using OfficeSuite.Protocols.Http.Dav.Domain.Parsers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Xml.Linq;

namespace OfficeSuite.Protocols.Http.Dav.Communication.PropFind;

/// <summary>
/// Flat description of one calendar resource; Order is nullable, so a missing or non-numeric
/// calendar order stays distinct from an order of zero.
/// </summary>
public class ChildCalendar
{
    public string CalendarTimeZone { get; set; }

    public string CalendarUri { get; set; }

    public string Color { get; set; }

    public CalendarComponents Components { get; set; }

    public string CTag { get; set; }

    public string Description { get; set; }

    public string DisplayName { get; set; }

    public int? Order { get; set; }

    public string ResourceClass { get; set; }

    public ResourceTypes ResourceTypes { get; set; }

    public string ScheduleDafaultCalendarUri { get; set; }

    public EventTransparency ScheduleTransparency { get; set; }

    public IEnumerable<string> SupportedReportSet { get; set; }

    public string UserPrincipal { get; set; }

    public UserPrivileges UserPrivileges { get; set; }
}

public class ChildCalendarsRequest : PropFindRequest<List<ChildCalendar>>
{
    public ChildCalendarsRequest(Uri uri) : base(uri)
    {
    }

    /// <summary>
    /// Nineteen property names are requested, and the array is rebuilt on every read; the parser
    /// decides which of them reach the resource fields copied below.
    /// </summary>
    protected override IEnumerable<XName> Properties => new[]
    {
            Protocol.Dav.CurrentUserPrincipal,
            Protocol.Dav.DisplayName,
            Protocol.Dav.ResourceType,
            Protocol.CalendarServer.GetCTag,
            Protocol.TwistedMatrix.ResourceClass,
            Protocol.CalDav.CalendarDescription,
            Protocol.iCal.CalendarColor,
            Protocol.iCal.CalendarOrder,
            Protocol.CalDav.SupportedCalendarComponentSet,
            Protocol.CalDav.CalendarFreeBusySet,
            Protocol.CalDav.ScheduleCalendarTransparency,
            Protocol.CalDav.ScheduleDefaultCalendarUrl,
            Protocol.Dav.QuotaAvailableBytes,
            Protocol.Dav.QuotaUsedBytes,
            Protocol.CalDav.CalendarTimeZone,
            Protocol.Dav.CurrentUserPrivilegeSet,
            Protocol.Dav.SupportedReportSet,
            Protocol.CalendarServer.XmppServer,
            Protocol.CalendarServer.XmppUri,
    };
}

internal class ChildCalendarsRequestHandler : PropFindRequestHandler<List<ChildCalendar>>
{
    public ChildCalendarsRequestHandler(
        IResponseParser<PropfindResponse> responseParser) : base(responseParser)
    {
    }

    protected override List<ChildCalendar> ParseResult(PropfindResponse result, HttpResponseMessage response)
    {
        // Yields one ChildCalendar per resource, in response order; ToList evaluates the
        // projection at once, so parsing and decoding happen a single time.
        return result
            .Resources
            .Select(data =>
            {
                int? calendarOrder = null;
                // The order arrives as text: "3" becomes 3, while null, empty or "2.5" fail
                // TryParse and leave Order null rather than 0.
                if (int.TryParse(data.CalendarOrder, out var order))
                {
                    calendarOrder = order;
                }

                // Only the URI is decoded; every other value is copied unchanged, and the schedule
                // default calendar URL is stored in ScheduleDafaultCalendarUri.
                return new ChildCalendar
                {
                    UserPrincipal = data.CurrentUserPrincipal,
                    DisplayName = data.DisplayName,
                    CTag = data.CTag,
                    ResourceClass = data.ResourceClass,
                    Description = data.CalendarDescription,
                    Color = data.CalendarColor,
                    Order = calendarOrder,
                    CalendarUri = UrlUtility.UrlDecode(data.Uri),
                    Components = data.SupportedCalendarComponentSet,
                    ResourceTypes = data.ResourceTypes,
                    ScheduleTransparency = data.ScheduleTransparency,
                    SupportedReportSet = data.SupportedReportSet,
                    UserPrivileges = data.UserPrivileges,
                    ScheduleDafaultCalendarUri = data.ScheduleDefaultCalendarUrl,
                    CalendarTimeZone = data.CalendarTimeZone,
                };
            })
            .ToList();
    }
}
