/*
 * Fetches vCard data for chosen contacts with an addressbook-multiget REPORT. It reuses the CalDAV
 * report pipeline and the PROPFIND response parser, then maps each returned resource into a
 * ContactData.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Xml.Linq;
using OfficeSuite.Protocols.Http.Dav.Domain;
using OfficeSuite.Protocols.Http.Dav.Domain.Parsers;

namespace OfficeSuite.Protocols.Http.Dav.Communication.Report;

public class ContactData
{
    public string ETag { get; set; }

    public string AddressData { get; set; }

    public string Uri { get; set; }
}

public class ContactDataRequest : ReportRequest<IEnumerable<ContactData>>
{
    /// <summary>
    /// URIs of the contacts to fetch; each becomes one element built by Protocol.Dav.GetHref, in
    /// the given order.
    /// </summary>
    private readonly IEnumerable<string> eventUris;

    public ContactDataRequest(Uri baseUri, IEnumerable<string> eventUris) : base(baseUri)
    {
        this.eventUris = eventUris;
    }

    protected override IEnumerable<XName> Properties =>
        new[] { Protocol.Dav.GetETag, Protocol.CardDav.AddressData };

    /// <summary>
    /// Overrides ReportRequest's filter step without calling it, so this address book request
    /// carries none of the calendar component filters.
    /// </summary>
    protected override void ConfigureRootElement(XElement root)
    {
        var eventElements = this.eventUris.Select(x => Protocol.Dav.GetHref(x));
        root.Add(eventElements);
    }

    protected override XElement GetRequest() => new XElement(Protocol.CardDav.AddressbookMultiget);
}

internal class ContactDataRequestHandler : ReportRequestHandler<IEnumerable<ContactData>>
{
    public ContactDataRequestHandler(
        IResponseParser<PropfindResponse> responseParser) : base(responseParser)
    {
    }

    protected override IEnumerable<ContactData> ParseResult(PropfindResponse result,
        HttpResponseMessage response)
    {
        // Deferred mapping: the ContactData objects are created fresh on each enumeration, with
        // the URI decoded and the address data and ETag copied.
        return result.Resources.Select(r =>
        {
            return new ContactData()
            {
                AddressData = r.AddressData,
                ETag = r.ETag,
                Uri = UrlUtility.UrlDecode(r.Uri)
            };
        });
    }
}
