/*
 * PROPFIND at depth 0 that asks the target resource only for its default calendar URL.
 */
using System;
using System.Collections.Generic;

namespace OfficeSuite.Protocols.Http.Dav.Communication.PropFind;

using System.Xml.Linq;
using static Domain.Protocol;

public class DefaultCalendarRequest : PropFindRequest<IEnumerable<string>>
{
    public DefaultCalendarRequest(Uri uri) : base(uri)
    {
        Depth = 0;
    }

    protected override IEnumerable<XName> Properties => [CalDav.ScheduleDefaultCalendarUrl];
}
