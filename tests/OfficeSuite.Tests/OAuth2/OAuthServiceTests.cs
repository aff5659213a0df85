using System;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.OAuth2;
using OfficeSuite.OAuth2.Providers;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Tests.Helpers;
using Xunit;

namespace OfficeSuite.Tests.OAuth2
{
    public class OAuthServiceTests
    {
        private static string Query(string url, string name) =>
            Uri.UnescapeDataString(new Uri(url).Query.TrimStart('?').Split('&')
                .Select(pair => pair.Split('=')).First(pair => pair[0] == name)[1]);

        private static (OAuthService Service, LocalHttpServer TokenServer) Start(Func<string, (int, string)> tokenReply)
        {
            var providers = new OAuthProviderService();
            var tokenServer = new LocalHttpServer(tokenReply);
            providers.GetProvider(ServerProviderType.Microsoft365Graph).TokenEndpoint = tokenServer.Url + "token";
            return (new OAuthService(new TestLogger(), providers, new OAuthRedirectUrlProvider()), tokenServer);
        }

        [Fact]
        public async Task SignIn_LocalServerTakesTheRedirectAndTradesItsCodeForTokens()
        {
            var (service, tokenServer) = Start(_ => (200, "{\"access_token\":\"at-1\",\"refresh_token\":\"rt-1\",\"expires_in\":3600}"));
            using (tokenServer)
            using (var browser = new HttpClient())
            {
                Task<OAuthResult> signIn = service.SendAuthenticateRequest(ServerProviderType.Microsoft365Graph, "signed in", "failed", "user@example.com", CancellationToken.None);
                string url = await service.GetCurrentAuthorizationUrl();
                string redirectUri = Query(url, "redirect_uri");
                Assert.StartsWith("http://127.0.0.1:", redirectUri);

                string page = await browser.GetStringAsync($"{redirectUri}?code=the-code&state={Query(url, "state")}");
                OAuthResult result = await signIn;

                Assert.Equal("signed in", page);
                Assert.Equal(("at-1", "rt-1", 3600, ServerProviderType.Microsoft365Graph), (result.Token, result.RefreshToken, result.ExpiresIn, result.ServerProviderType));
                string tokenRequest = tokenServer.Requests.Single();
                Assert.Contains("code=the-code", tokenRequest);
                // PKCE: the verifier sent with the code is the one whose SHA-256 the browser carried.
                string verifier = tokenRequest.Split('&').First(p => p.StartsWith("code_verifier=")).Substring("code_verifier=".Length);
                string challenge = Convert.ToBase64String(SHA256.Create().ComputeHash(Encoding.ASCII.GetBytes(verifier))).TrimEnd('=').Replace('+', '-').Replace('/', '_');
                Assert.Equal(Query(url, "code_challenge"), challenge);
            }
        }

        [Fact]
        public async Task SignIn_RedirectWithAnotherStateGetsTheErrorPageAndNoTokens()
        {
            var (service, tokenServer) = Start(_ => (200, "{}"));
            using (tokenServer)
            using (var browser = new HttpClient())
            {
                Task<OAuthResult> signIn = service.SendAuthenticateRequest(ServerProviderType.Microsoft365Graph, "signed in", "failed", "", CancellationToken.None);
                string redirectUri = Query(await service.GetCurrentAuthorizationUrl(), "redirect_uri");

                string page = await browser.GetStringAsync($"{redirectUri}?code=the-code&state=forged");

                Assert.Equal("failed", page);
                Assert.Null(await signIn);
                Assert.Empty(tokenServer.Requests);
            }
        }

        [Fact]
        public async Task SignIn_CancelledBeforeTheRedirectThrows()
        {
            var (service, tokenServer) = Start(_ => (200, "{}"));
            using (tokenServer)
            using (var cancellation = new CancellationTokenSource())
            {
                Task<OAuthResult> signIn = service.SendAuthenticateRequest(ServerProviderType.Microsoft365Graph, "", "", "", cancellation.Token);
                await service.GetCurrentAuthorizationUrl();
                cancellation.Cancel();

                await Assert.ThrowsAnyAsync<OperationCanceledException>(() => signIn);
            }
        }

        [Fact]
        public async Task Refresh_GivesTheNewTokenOrAnEmptyOneWhenTheGrantIsRefused()
        {
            var (service, tokenServer) = Start(request => request.Contains("refresh_token=good")
                ? (200, "{\"access_token\":\"at-2\",\"expires_in\":\"60\"}")
                : (400, "{\"error\":\"invalid_grant\"}"));
            using (tokenServer)
            {
                OAuthResult renewed = await service.RefreshAccessTokenAsync(ServerProviderType.Microsoft365Graph, "good");
                OAuthResult refused = service.RefreshAccessToken(ServerProviderType.Microsoft365Graph, "revoked");

                Assert.Equal(("at-2", 60), (renewed.Token, renewed.ExpiresIn));
                Assert.Equal((string.Empty, 0), (refused.Token, refused.ExpiresIn));
                Assert.Contains("grant_type=refresh_token", tokenServer.Requests.First());
            }
        }

        [Fact]
        public void Refresh_ForAProviderWithoutOAuthIsAnError()
        {
            var service = new OAuthService(new TestLogger(), new OAuthProviderService(), new OAuthRedirectUrlProvider());

            Assert.Throws<ApplicationException>(() => service.RefreshAccessToken(ServerProviderType.Icloud, "token"));
        }

        [Fact]
        public void AolAuthorizationUrl_EscapesOnlyTheRedirectAndHintsTheUserName()
        {
            OAuthProvider aol = new OAuthProviderService().GetProvider(ServerProviderType.Aol);

            string url = aol.GetAuthorizationUrl("http://127.0.0.1:5000/", "challenge", "state-1", "someone@aol.com");

            Assert.Contains("redirect_uri=http%3A%2F%2F127.0.0.1%3A5000%2F&", url);
            Assert.Contains("&state=state-1&", url);
            Assert.EndsWith("&login_hint=someone", url);
        }

        /// <summary>
        /// The providers that the account wizard offers OAuth for each sign in through the local server: their sign-in
        /// page gets the redirect and the PKCE challenge, and the code comes back to their token endpoint with its verifier.
        /// </summary>
        [Fact]
        public async Task SignIn_WithEachProviderThatTheWizardOffers_TradesTheCodeAtItsTokenEndpoint()
        {
            var providers = new OAuthProviderService();
            using var tokenServer = new LocalHttpServer(_ => (200, "{\"access_token\":\"at-1\",\"refresh_token\":\"rt-1\",\"expires_in\":3600}"));
            var service = new OAuthService(new TestLogger(), providers, new OAuthRedirectUrlProvider());
            using var browser = new HttpClient();
            foreach (var (type, signInPage) in new[]
            {
                (ServerProviderType.Gmail, "https://accounts.google.com/"),
                (ServerProviderType.OutlookHotmail, "https://login.microsoftonline.com/consumers/"),
                (ServerProviderType.Yahoo, "https://api.login.yahoo.com/"),
                (ServerProviderType.Microsoft365Exchange, "https://login.microsoftonline.com/common/"),
            })
            {
                providers.GetProvider(type).TokenEndpoint = tokenServer.Url + "token";
                Task<OAuthResult> signIn = service.SendAuthenticateRequest(type, "signed in", "failed", "ann@example.com", CancellationToken.None);
                string url = await service.GetCurrentAuthorizationUrl();
                Assert.StartsWith(signInPage, url);
                Assert.Equal("S256", Query(url, "code_challenge_method"));

                await browser.GetStringAsync($"{Query(url, "redirect_uri")}?code=code-{type}&state={Query(url, "state")}");
                OAuthResult result = await signIn;

                Assert.Equal(("at-1", type), (result.Token, result.ServerProviderType));
                string tokenRequest = tokenServer.Requests.Last();
                Assert.Contains($"code=code-{type}", tokenRequest);
                Assert.Contains("grant_type=authorization_code", tokenRequest);
                Assert.Contains("code_verifier=", tokenRequest);
            }
        }
    }
}
