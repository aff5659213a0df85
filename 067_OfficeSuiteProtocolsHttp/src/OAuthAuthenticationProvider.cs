/*
 * Produces a Bearer authorization header, calling the supplied token delegate on every read so
 * each header carries the token it returns at that moment.
 */
using System;
using System.Net.Http.Headers;
using OfficeSuite.Protocols.Http.Contracts;

namespace OfficeSuite.Protocols.Http;

public class OAuthAuthenticationProvider : IAuthenticationProvider
{
    private readonly Func<string> getToken;

    public OAuthAuthenticationProvider(Func<string> getToken)
    {
        this.getToken = getToken;
    }

    public AuthenticationHeaderValue AuthenticationHeader =>
        new("Bearer", getToken.Invoke());
}
