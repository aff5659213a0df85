/*
 * PROPFIND for a principal's calendar properties: home set, scheduling URLs, address set and
 * supported reports. The depth is 0 for hosts containing "caldav.icloud.com" and 1 otherwise,
 * including when the uri is null.
 */
using System;
using System.Collections.Generic;

namespace OfficeSuite.Protocols.Http.Dav.Communication.PropFind;

using System.Xml.Linq;
using static Domain.Protocol;

public class RootCalendarRequest : PropFindRequest<RootCalendar>
{
    public RootCalendarRequest(Uri uri) : base(uri)
    {
        Depth = uri?.Host?.Contains("caldav.icloud.com") == true ? 0 : 1;
    }

    protected override IEnumerable<XName> Properties => [Dav.PrincipalCollectionSet, CalDav.CalendarHomeSet, CalDav.CalendarUserAddressSet, CalDav.ScheduleInboxUrl, CalDav.ScheduleOutboxUrl, CalendarServer.DropboxHomeUrl, CalendarServer.XmppUri, Dav.DisplayName, Dav.PrincipalUrl, Dav.SupportedReportSet];
}
