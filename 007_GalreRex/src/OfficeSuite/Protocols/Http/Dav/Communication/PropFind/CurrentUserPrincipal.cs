/*
 * Links a principal URI to the server's current-user principal and tells whether they match.
 */
using System;

namespace OfficeSuite.Protocols.Http.Dav.Communication.PropFind;

public class CurrentUserPrincipal
{
    public string PrincipalUri { get; set; }
    public string CurrentUserPrincipalUri { get; set; }

    /// <summary>
    /// Match ignores case under the invariant culture; two null URIs also count as equal, giving
    /// true.
    /// </summary>
    public bool IsCurrentUserPrincipal
    {
        get { return string.Equals(PrincipalUri, CurrentUserPrincipalUri, StringComparison.InvariantCultureIgnoreCase); }
    }
}
