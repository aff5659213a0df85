using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Graph;
using Microsoft.Kiota.Abstractions.Authentication;
using OfficeSuite.Protocols.Http.Exceptions;

namespace OfficeSuite.Organizer.Graph;

/// <summary>
/// A Microsoft 365 account's Graph client: on the server address that the account's settings name (the worldwide Graph
/// endpoint, as the wizard writes it), each request bearing the access token that the token source gives. A refused token
/// ends the request as the HTTP protocols' 401 (ConnectionAuthenticationException), which the Organizer's spoolers turn into
/// the account's authentication error, the reconnect request.
/// </summary>
public static class GraphClient
{
    public static GraphServiceClient Create(string serverAddress, Func<CancellationToken, Task<string>> accessToken)
    {
        var httpClient = new HttpClient(new RefusedTokenHandler { InnerHandler = new HttpClientHandler() });
        return new GraphServiceClient(httpClient, new BaseBearerTokenAuthenticationProvider(new TokenProvider(accessToken)), serverAddress.TrimEnd('/'));
    }

    private sealed class TokenProvider(Func<CancellationToken, Task<string>> accessToken) : IAccessTokenProvider
    {
        public AllowedHostsValidator AllowedHostsValidator { get; } = new AllowedHostsValidator();

        public Task<string> GetAuthorizationTokenAsync(Uri uri, Dictionary<string, object> additionalAuthenticationContext = null, CancellationToken cancellationToken = default)
            => accessToken(cancellationToken);
    }

    private sealed class RefusedTokenHandler : DelegatingHandler
    {
        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            HttpResponseMessage response = await base.SendAsync(request, cancellationToken).ConfigureAwait(false);
            if (response.StatusCode == HttpStatusCode.Unauthorized)
            {
                response.Dispose();
                throw new ConnectionAuthenticationException(cancellationToken);
            }

            return response;
        }
    }
}
