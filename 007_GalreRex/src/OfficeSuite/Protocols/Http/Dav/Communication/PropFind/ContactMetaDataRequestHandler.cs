/*
 * PROPFIND result handler that maps each resource to its address data, ETag and URL-decoded URI.
 */
using System.Collections.Generic;
using System.Linq;

namespace OfficeSuite.Protocols.Http.Dav.Communication.PropFind;

using System.Net.Http;
using Domain.Parsers;

internal class ContactMetaDataRequestHandler : PropFindRequestHandler<IEnumerable<ContactMetaData>>
{
    public ContactMetaDataRequestHandler(IResponseParser<PropfindResponse> responseParser) : base(responseParser)
    {
    }

    protected override IEnumerable<ContactMetaData> ParseResult(PropfindResponse result, HttpResponseMessage response)
    {
        return result.Resources.Select(r => new ContactMetaData
        {
            Data = r.AddressData,
            ETag = r.ETag,
            Uri = UrlUtility.UrlDecode(r.Uri),
        });
    }
}
