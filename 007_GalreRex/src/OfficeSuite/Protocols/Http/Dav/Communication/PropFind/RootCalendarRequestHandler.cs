/*
 * Builds a RootCalendar from the first resource in a PROPFIND reply. Every other resource is
 * ignored. Only the calendar home set is URL-decoded; the other values are copied unchanged.
 */
using System.Linq;

namespace OfficeSuite.Protocols.Http.Dav.Communication.PropFind;

using System.Net.Http;
using Domain.Parsers;

internal class RootCalendarRequestHandler : PropFindRequestHandler<RootCalendar>
{
    public RootCalendarRequestHandler(IResponseParser<PropfindResponse> responseParser) : base(responseParser)
    {
    }

    protected override RootCalendar ParseResult(PropfindResponse result, HttpResponseMessage response)
    {
        // First throws InvalidOperationException when the reply holds no resources.
        var calendarResource = result.Resources.First();

        return new RootCalendar
        {
            PrincipalCollectionSet = calendarResource.PrincipalCollectionSet,
            CalendarHomeSet = UrlUtility.UrlDecode(calendarResource.CalendarHomeSet),
            UserAddressSet = calendarResource.CalendarUserAddressSet,
            ScheduleInboxUrl = calendarResource.ScheduleInboxUrl,
            ScheduleOutboxUrl = calendarResource.ScheduleOutboxUrl,
            DropboxHomeUrl = calendarResource.DropboxHomeUrl,
            XmppUri = calendarResource.XmppUri,
            DisplayName = calendarResource.DisplayName,
            PrincipalUrl = calendarResource.PrincipalUrl,
            SupportedReportSet = calendarResource.SupportedReportSet,
        };

    }
}
