/*
 * PROPFIND that asks for the current-user principal, display name and email. The depth is 0 when
 * the host contains "caldav.icloud.com" and 1 otherwise.
 */
using System;
using System.Collections.Generic;

namespace OfficeSuite.Protocols.Http.Dav.Communication.PropFind;

using System.Xml.Linq;
using static Domain.Protocol;

public class CurrentUserPrincipalRequest : PropFindRequest<IEnumerable<CurrentUserPrincipal>>
{
    public CurrentUserPrincipalRequest(Uri uri) : base(uri)
    {
        // A null uri or host makes the condition false, so the depth falls back to 1.
        Depth = uri?.Host?.Contains("caldav.icloud.com") == true ? 0 : 1;
    }

    protected override IEnumerable<XName> Properties => [Dav.CurrentUserPrincipal, Dav.DisplayName, Dav.Email];
}
