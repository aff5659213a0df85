/*
 * Maps PROPFIND resources to CurrentUserPrincipal entries. A resource whose URI is exactly "/"
 * takes its current-user principal as its own URI, so it reports as the current user.
 */
using System.Collections.Generic;
using System.Linq;

namespace OfficeSuite.Protocols.Http.Dav.Communication.PropFind;

using System.Net.Http;
using Domain.Parsers;

internal class CurrentUserPrincipalRequestHandler : PropFindRequestHandler<IEnumerable<CurrentUserPrincipal>>
{
    public CurrentUserPrincipalRequestHandler(IResponseParser<PropfindResponse> responseParser) : base(responseParser)
    {
    }

    protected override IEnumerable<CurrentUserPrincipal> ParseResult(PropfindResponse result, HttpResponseMessage response)
    {
        // Example: Uri "/" with principal "/p/u/" gives PrincipalUri "/p/u/", a match; Uri "/x/"
        // keeps "/x/".
        return result.Resources.Select(r => new CurrentUserPrincipal { PrincipalUri = r.Uri == "/" ? r.CurrentUserPrincipal : r.Uri, CurrentUserPrincipalUri = r.CurrentUserPrincipal });
    }
}
