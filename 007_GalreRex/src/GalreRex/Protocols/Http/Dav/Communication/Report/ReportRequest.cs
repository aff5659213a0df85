/*
 * Base for REPORT requests and their handlers. The request sends a calendar-query whose filter
 * selects event components inside a calendar. The handler parses the response body with the
 * PROPFIND response parser before a subclass maps the result.
 */
using System;
using System.Threading.Tasks;
using OfficeSuite.Protocols.Http.Dav.Domain;
using OfficeSuite.Protocols.Http.Dav.Domain.Parsers;
using System.Net.Http;
using System.Text;
using System.Xml.Linq;

namespace OfficeSuite.Protocols.Http.Dav.Communication.Report;

public abstract class ReportRequest<T> : CalDavRequest<T>
{
    public ReportRequest(Uri baseUri) : base(baseUri)
    {
    }

    public override HttpMethod HttpMethod => Protocol.CalDav.Methods.Report;

    /// <summary>
    /// Nests filter, then a component filter with the calendar attribute, then an inner one with
    /// the event attribute; this filter is appended before the base configuration runs, and
    /// overrides that skip this method get no filter.
    /// </summary>
    protected override void ConfigureRootElement(XElement root)
    {
        var filter = new XElement(Protocol.CalDav.Filters.Filter);

        var eventFilter = new XElement(Protocol.CalDav.Filters.ComponentFilter);
        eventFilter.Add(Protocol.CalDav.Filters.CalendarFilterAttribute);

        var innerFilter = new XElement(Protocol.CalDav.Filters.ComponentFilter);
        innerFilter.Add(Protocol.CalDav.Filters.EventFilterAttribute);
        eventFilter.Add(innerFilter);

        filter.Add(eventFilter);

        root.Add(filter);

        base.ConfigureRootElement(root);
    }

    protected override XElement GetRequest() => new XElement(Protocol.CalDav.CalendarQuery);
}

public abstract class ReportRequestHandler<T> : CalDavRequestHandler<T>
{
    private readonly IResponseParser<PropfindResponse> responseParser;

    protected abstract T ParseResult(PropfindResponse result, HttpResponseMessage response);

    protected ReportRequestHandler(IResponseParser<PropfindResponse> responseParser)
    {
        this.responseParser = responseParser;
    }
    public async override Task<T> Handle(HttpResponseMessage response)
    {
        // Same steps as the PROPPATCH handler: the whole body is decoded as UTF-8 and parsed along
        // with the status code and reason phrase.
        var contentBytes = await response.Content.ReadAsByteArrayAsync();
        var content = Encoding.UTF8.GetString(contentBytes);

        var result = this.responseParser.Parse(content, (int)response.StatusCode, response.ReasonPhrase);
        return ParseResult(result, response);
    }
}
