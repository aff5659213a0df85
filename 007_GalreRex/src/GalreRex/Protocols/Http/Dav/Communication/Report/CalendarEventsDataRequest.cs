/*
 * Fetches the data and ETag of chosen calendar objects with one calendar-multiget REPORT and maps
 * each returned resource into a CalendarEventData with a decoded URI.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OfficeSuite.Protocols.Http.Dav.Domain;
using OfficeSuite.Protocols.Http.Dav.Domain.Parsers;
using System.Net.Http;
using System.Xml.Linq;

namespace OfficeSuite.Protocols.Http.Dav.Communication.Report;

public class CalendarEventsDataRequest : ReportRequest<IEnumerable<CalendarEventData>>
{
    private IEnumerable<string> eventUris;
    public CalendarEventsDataRequest(Uri baseUri,
        IEnumerable<string> eventUris) : base(baseUri)
    {
        this.eventUris = eventUris;
    }

    protected override IEnumerable<XName> Properties =>
        new[] { Protocol.Dav.GetETag, Protocol.CalDav.CalendarData };

    /// <summary>
    /// Replaces ReportRequest's filter step without calling it, so no filter is added; instead one
    /// element per URI, built by Protocol.Dav.GetHref, is appended in the given order, and an empty
    /// list appends nothing.
    /// </summary>
    protected override void ConfigureRootElement(XElement root)
    {
        IEnumerable<XElement> eventElements = this.eventUris.Select(x => Protocol.Dav.GetHref(x));
        root.Add(eventElements);
    }

    protected override XElement GetRequest() => new XElement(Protocol.CalDav.CalendarMultiget);
}

internal class CalendarEventsDataRequestHandler : ReportRequestHandler<IEnumerable<CalendarEventData>>
{
    public CalendarEventsDataRequestHandler(
        IResponseParser<PropfindResponse> responseParser) : base(responseParser)
    {
    }

    /// <summary>
    /// The projection is deferred: nothing is mapped until the caller enumerates, and each
    /// enumeration decodes the URIs again and creates new objects.
    /// </summary>
    protected override IEnumerable<CalendarEventData> ParseResult(PropfindResponse result, HttpResponseMessage response)
    {
        return result.Resources.Select(r =>
        {
            var data = new CalendarEventData
            {
                EventData = r.CalendarData,
                ETag = r.ETag,
                Uri = UrlUtility.UrlDecode(r.Uri)
            };
            return data;
        });
    }
}
