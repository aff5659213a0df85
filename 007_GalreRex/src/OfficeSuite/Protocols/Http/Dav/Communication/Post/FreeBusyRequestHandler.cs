/*
 * Turns a free/busy POST reply into one FreeBusyData per parsed resource. The body is decoded as
 * UTF-8 and passed to the parser with the status code and reason phrase. Each resource's recipient
 * and calendar data are copied across.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace OfficeSuite.Protocols.Http.Dav.Communication.Post;

using System.Net.Http;
using System.Text;
using Domain.Parsers;

internal class FreeBusyRequestHandler : CalDavRequestHandler<IEnumerable<FreeBusyData>>
{
    private readonly IResponseParser<FreeBusyResponse> responseParser;

    public FreeBusyRequestHandler(IResponseParser<FreeBusyResponse> responseParser)
    {
        this.responseParser = responseParser;
    }

    public override async Task<IEnumerable<FreeBusyData>> Handle(HttpResponseMessage response)
    {
        var bytes = await response.Content.ReadAsByteArrayAsync();
        var content = Encoding.UTF8.GetString(bytes);
        var result = this.responseParser.Parse(content, (int)response.StatusCode, response.ReasonPhrase);

        // Select is deferred, so the projection runs again each time the caller enumerates the
        // result.
        return result.Resources.Select(r => new FreeBusyData
        {
            Recipient = r.Recipient,
            Content = r.CalendarData,
        });
    }
}
