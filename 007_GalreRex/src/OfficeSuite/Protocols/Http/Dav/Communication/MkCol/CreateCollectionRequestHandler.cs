/*
 * Turns the reply to a collection-creation request into a CreateCollectionResult. It reads the
 * body as UTF-8 and parses it with the same response type used for calendar creation, together
 * with status and reason. It keeps only the success flag.
 */
using System.Threading.Tasks;

namespace OfficeSuite.Protocols.Http.Dav.Communication.MkCol;

using System.Net.Http;
using System.Text;
using Domain.Parsers;

internal class CreateCollectionRequestHandler : CalDavRequestHandler<CreateCollectionResult>
{
    private readonly IResponseParser<MakeCalendarResponse> responseParser;

    public CreateCollectionRequestHandler(IResponseParser<MakeCalendarResponse> responseParser)
    {
        this.responseParser = responseParser;
    }

    public override async Task<CreateCollectionResult> Handle(HttpResponseMessage response)
    {
        var bytes = await response.Content.ReadAsByteArrayAsync();
        var content = Encoding.UTF8.GetString(bytes);
        var result = responseParser.Parse(content, (int)response.StatusCode, response.ReasonPhrase);

        if (result.IsSuccessful)
        {
            return new CreateCollectionResult
            {
                Succeeded = true,
            };
        }

        return new CreateCollectionResult
        {
            Succeeded = false,
        };
    }
}
