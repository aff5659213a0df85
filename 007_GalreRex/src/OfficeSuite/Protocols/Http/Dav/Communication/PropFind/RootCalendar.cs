/*
 * Calendar-related properties of a principal, each copied from one PROPFIND resource.
 */
using System.Collections.Generic;

namespace OfficeSuite.Protocols.Http.Dav.Communication.PropFind;

public class RootCalendar
{
    public string CalendarHomeSet { get; set; }
    public string DisplayName { get; set; }
    public string DropboxHomeUrl { get; set; }
    public string PrincipalCollectionSet { get; set; }
    public string PrincipalUrl { get; set; }
    public string ScheduleInboxUrl { get; set; }
    public string ScheduleOutboxUrl { get; set; }
    public IEnumerable<string> SupportedReportSet { get; set; }
    public string UserAddressSet { get; set; }
    public string XmppUri { get; set; }
}
