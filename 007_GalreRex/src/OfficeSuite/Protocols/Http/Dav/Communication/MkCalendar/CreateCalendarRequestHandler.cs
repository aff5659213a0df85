/*
 * Turns the server's reply to a calendar-creation request into a CreateCalendarResult. The body is
 * read as bytes, decoded as UTF-8 and parsed together with the status code and reason phrase. Only
 * the parser's success flag is kept, so any error detail is dropped.
 */
using System.Threading.Tasks;

namespace OfficeSuite.Protocols.Http.Dav.Communication.MkCalendar;

using System.Net.Http;
using System.Text;
using Domain.Parsers;

internal class CreateCalendarRequestHandler : CalDavRequestHandler<CreateCalendarResult>
{
    private readonly IResponseParser<MakeCalendarResponse> responseParser;

    public CreateCalendarRequestHandler(IResponseParser<MakeCalendarResponse> responseParser)
    {
        this.responseParser = responseParser;
    }

    public override async Task<CreateCalendarResult> Handle(HttpResponseMessage response)
    {
        var bytes = await response.Content.ReadAsByteArrayAsync();
        // The body is always decoded as UTF-8, whatever charset the response declares.
        var content = Encoding.UTF8.GetString(bytes);
        var result = responseParser.Parse(content, (int)response.StatusCode, response.ReasonPhrase);

        if (result.IsSuccessful)
        {
            return new CreateCalendarResult
            {
                Succeeded = true,
            };
        }

        return new CreateCalendarResult
        {
            Succeeded = false,
        };
    }
}
