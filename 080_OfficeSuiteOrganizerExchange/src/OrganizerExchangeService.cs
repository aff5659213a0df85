using System;
using System.Net;
using Microsoft.Exchange.WebServices.Data;
using OfficeSuite.Organizer.Core;

namespace OfficeSuite.Organizer.Exchange;

/// <summary>
/// The Exchange client of an account: its server address and its credentials, a user name and password or an OAuth token.
/// </summary>
internal class OrganizerExchangeService : ExchangeService
{
    public OrganizerExchangeService(ExchangeVersion requestedServerVersion, TimeZoneInfo timeZone, IEwsHttpWebRequestFactory httpWebRequestFactory,
        IAuthenticationInfo authenticationInfo, string serverAddress)
        : base(requestedServerVersion, timeZone, httpWebRequestFactory)
    {
        Url = new Uri(serverAddress);
        Credentials = authenticationInfo.IsOauth
            ? new OAuthCredentials(authenticationInfo.GetAccessTokenAsync().GetAwaiter().GetResult())
            : new WebCredentials(new NetworkCredential(authenticationInfo.UserName, authenticationInfo.Password));
    }
}
