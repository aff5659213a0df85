/*
 * Turns a PROPPATCH response into a typed result. Handle reads the whole body and hands it,
 * together with the status code and reason phrase, to the injected parser. The parsed
 * ProppatchResponse then goes to the subclass's ParseResult.
 */
using OfficeSuite.Protocols.Http.Dav.Domain;
using OfficeSuite.Protocols.Http.Dav.Domain.Parsers;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace OfficeSuite.Protocols.Http.Dav.Communication.PropPatch
{
    public abstract class PropPatchRequestHandler<T> : CalDavRequestHandler<T>
    {
        private readonly IResponseParser<ProppatchResponse> responseParser;

        protected PropPatchRequestHandler(
            IResponseParser<ProppatchResponse> responseParser)
        {
            this.responseParser = responseParser;
        }

        protected abstract T ParseResult(ProppatchResponse result, HttpResponseMessage response);

        public override async Task<T> Handle(HttpResponseMessage response)
        {
            var contentBytes = await response.Content.ReadAsByteArrayAsync();
            // The body is always decoded as UTF-8, whatever charset the response headers declare.
            var content = Encoding.UTF8.GetString(contentBytes);

            var result = this.responseParser.Parse(content, (int)response.StatusCode, response.ReasonPhrase);
            return ParseResult(result, response);
        }
    }
}
