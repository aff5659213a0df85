/*
 * Shared PROPFIND response handling. Handle decodes the body as UTF-8, parses it together with the
 * status code and reason phrase, and hands the parsed result plus the raw response to the
 * subclass's ParseResult. Subclasses therefore only shape the final value.
 */
using System.Threading.Tasks;

namespace OfficeSuite.Protocols.Http.Dav.Communication.PropFind;

using System.Net.Http;
using System.Text;
using Domain.Parsers;

internal abstract class PropFindRequestHandler<T> : CalDavRequestHandler<T>
{
    private readonly IResponseParser<PropfindResponse> responseParser;

    protected abstract T ParseResult(PropfindResponse result, HttpResponseMessage response);

    protected PropFindRequestHandler(IResponseParser<PropfindResponse> responseParser) => this.responseParser = responseParser;

    public override async Task<T> Handle(HttpResponseMessage response)
    {
        var bytes = await response.Content.ReadAsByteArrayAsync();
        var content = Encoding.UTF8.GetString(bytes);
        var result = this.responseParser.Parse(content, (int)response.StatusCode, response.ReasonPhrase);

        return this.ParseResult(result, response);
    }
}
