/*
 * Yields the default-calendar URL of each PROPFIND resource, in the order the parser returns them.
 */
using System.Collections.Generic;
using System.Linq;

namespace OfficeSuite.Protocols.Http.Dav.Communication.PropFind;

using System.Net.Http;
using Domain.Parsers;

internal class DefaultCalendarRequestHandler : PropFindRequestHandler<IEnumerable<string>>
{
    public DefaultCalendarRequestHandler(IResponseParser<PropfindResponse> responseParser) : base(responseParser)
    {
    }

    protected override IEnumerable<string> ParseResult(PropfindResponse result, HttpResponseMessage response)
    {
        return result.Resources.Select(r => r.ScheduleDefaultCalendarUrl);
    }
}
