/*
 * Defines PROPFIND requests that discover address books and the address book home set, along with
 * the handlers that turn a parsed PropfindResponse into plain result objects. Each request class
 * only supplies the property names to ask for, and the base PropFindRequest sends them. The
 * matching handler then receives the parsed response and maps its resources. A request and its
 * handler share no state; they meet only through the PropfindResponse that the injected parser
 * produces.
 */
using GalreRex.Dav.Domain.Enums;
using OfficeSuite.Protocols.Http.Dav.Domain;
using OfficeSuite.Protocols.Http.Dav.Domain.Parsers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Xml.Linq;

namespace OfficeSuite.Protocols.Http.Dav.Communication.PropFind;

/// <summary>
/// Flat result for one address book resource, filled field by field from one parsed PROPFIND
/// resource.
/// </summary>
public class Addressbook
{
    public string DisplayName { get; set; }

    public string Uri { get; set; }

    public string CTag { get; set; }

    public string ETag { get; set; }

    public ResourceTypes ResourceTypes { get; set; }

    public string ResourceClass { get; set; }

    public IEnumerable<string> SupportedReportSet { get; set; }

    public UserPrivileges UserPrivileges { get; set; }

    public string UserPrincipal { get; set; }
}

public class AddressbooksRequest : PropFindRequest<ICollection<Addressbook>>
{
    public AddressbooksRequest(Uri uri) : base(uri)
    {
    }

    /// <summary>
    /// Nine property names go into the PROPFIND body, and a new array is built on every read.
    /// </summary>
    protected override IEnumerable<XName> Properties =>
        new[]
        {
            Protocol.Dav.ResourceType,
            Protocol.Dav.DisplayName,
            Protocol.Dav.CurrentUserPrivilegeSet,
            Protocol.CalendarServer.GetCTag,
            Protocol.Dav.GetETag,
            Protocol.Dav.SupportedReportSet,
            Protocol.CardDav.SupportedAddressData,
            Protocol.Dav.CurrentUserPrincipal,
            Protocol.TwistedMatrix.ResourceClass
        };
}

internal class AddressbooksRequestHandler : PropFindRequestHandler<ICollection<Addressbook>>
{
    public AddressbooksRequestHandler(IResponseParser<PropfindResponse> responseParser) : base(responseParser)
    {
    }

    protected override ICollection<Addressbook> ParseResult(PropfindResponse result,
        HttpResponseMessage response)
    {
        // Maps each resource one to one, so three resources give three Addressbooks and an empty
        // response gives an empty list; ToList runs the mapping once, right away.
        return result.Resources.Select(r => new Addressbook()
        {
            DisplayName = r.DisplayName,
            ResourceClass = r.ResourceClass,
            UserPrivileges = r.UserPrivileges,
            Uri = r.Uri,
            CTag = r.CTag,
            ETag = r.ETag,
            ResourceTypes = r.ResourceTypes,
            SupportedReportSet = r.SupportedReportSet,
            UserPrincipal = r.CurrentUserPrincipal,
        }).ToList();
    }
}

public class AddressbookHomeSet
{
    public string HomeSetUrl { get; set; }

    public string DisplayName { get; set; }
}

public class AddressbookHomeSetRequest : PropFindRequest<AddressbookHomeSet>
{
    public AddressbookHomeSetRequest(Uri uri) : base(uri)
    {
    }

    protected override IEnumerable<XName> Properties => new[]
    {
            Protocol.Dav.DisplayName,
            Protocol.CardDav.AddressbookHomeSet
    };
}

internal class AddressbookHomeSetRequestHandler : PropFindRequestHandler<AddressbookHomeSet>
{
    public AddressbookHomeSetRequestHandler(IResponseParser<PropfindResponse> responseParser) : base(responseParser)
    {
    }

    protected override AddressbookHomeSet ParseResult(
        PropfindResponse result,
        HttpResponseMessage response)
    {
        // Only the first resource is read, so the URL and display name come from whichever entry
        // the parser listed first; with no resources, First throws InvalidOperationException.
        var data = result.Resources.First();
        return new AddressbookHomeSet
        {
            HomeSetUrl = data.AddressBookHomeSetUrl,
            DisplayName = data.DisplayName
        };
    }
}
