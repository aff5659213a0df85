/*
 * Lists the calendar objects in a collection by ETag and URI alone. The request asks for the
 * content type and ETag. The handler keeps only resources whose content type names text/calendar,
 * decodes their URIs and drops duplicates with CalendarEventMetadataComparer.
 */
using OfficeSuite.Protocols.Http.Dav.Domain;
using OfficeSuite.Protocols.Http.Dav.Domain.Parsers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Xml.Linq;

namespace OfficeSuite.Protocols.Http.Dav.Communication.PropFind;

public class CalendarEventsMetadataRequest :
    PropFindRequest<IEnumerable<Data.CalendarEventMetadata>>
{
    public CalendarEventsMetadataRequest(Uri uri) : base(uri)
    {
    }

    protected override IEnumerable<XName> Properties =>
        new[] { Protocol.Dav.GetContentType, Protocol.Dav.GetETag };
}

internal class CalendarEventsMetadataRequestHandler :
    PropFindRequestHandler<IEnumerable<Data.CalendarEventMetadata>>
{
    private static CalendarEventMetadataComparer comparer = new CalendarEventMetadataComparer();

    public CalendarEventsMetadataRequestHandler(
        IResponseParser<PropfindResponse> responseParser) : base(responseParser)
    {
    }

    protected override IEnumerable<Data.CalendarEventMetadata> ParseResult(
        PropfindResponse result, HttpResponseMessage response)
    {
        // Contains matches a substring, so "text/calendar; charset=utf-8" passes while a null
        // content type or "text/vcard" is skipped; the sequence is deferred and rebuilt on each
        // enumeration.
        return result
            .Resources
            .Where(r => r.ContentType != null && r.ContentType.Contains("text/calendar"))
            .Select(r => new Data.CalendarEventMetadata
            {
                ETag = r.ETag,
                Uri = UrlUtility.UrlDecode(r.Uri)
            })
            .Distinct(comparer);
    }
}

/// <summary>
/// Two entries are equal when both ETag and decoded Uri match by ordinal string equality; unchecked
/// lets the hash arithmetic wrap instead of throwing on overflow.
/// </summary>
internal class CalendarEventMetadataComparer : IEqualityComparer<Data.CalendarEventMetadata>
{
    public bool Equals(Data.CalendarEventMetadata x, Data.CalendarEventMetadata y)
    {
        return x.ETag == y.ETag && x.Uri == y.Uri;
    }

    public int GetHashCode(Data.CalendarEventMetadata obj)
    {
        unchecked
        {
            int hash = 17;
            hash = hash * 23 + obj.ETag?.GetHashCode() ?? 0;
            hash = hash * 23 + (obj.Uri.GetHashCode());
            return hash;
        }
    }
}
