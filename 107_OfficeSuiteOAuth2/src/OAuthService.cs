/*
 * Runs OAuth2 work for a chosen server provider: interactive sign-in through a local code
 * receiver, user profile lookup, and access-token refresh over HTTP. Each public method first asks
 * the provider service for the provider object of the given type. That object supplies endpoints,
 * client credentials, request bodies and per-provider header flags. SendAuthenticateRequest stores
 * a new receiver in the single receiver field, which GetCurrentAuthorizationUrl reads, so the URL
 * always belongs to the latest sign-in attempt. Refresh comes in a blocking and an async form;
 * both write their form body through SetRefreshTokenBody and turn an invalid_grant reply into an
 * empty-token result.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Enums = OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Framework;
using OfficeSuite.OAuth2.LocalServer;
using OfficeSuite.OAuth2.Providers;

namespace OfficeSuite.OAuth2;

internal class OAuthService : IOAuthService
{
    private const string TAG = "OAuthService";

    /// <summary>
    /// Null until the first SendAuthenticateRequest; each later call replaces it, and the earlier
    /// receiver is simply dropped.
    /// </summary>
    private OAuthCodeReceiver receiver;

    private readonly ILogger logger;

    private readonly IOAuthProviderService oAuthProviderService;

    private readonly IOAuthRedirectUrlProvider oAuthRedirectUrlProvider;

    public OAuthService(
        ILogger logger,
        IOAuthProviderService oAuthProviderService,
        IOAuthRedirectUrlProvider oAuthRedirectUrlProvider)
    {
        this.logger = logger;
        this.oAuthProviderService = oAuthProviderService;
        this.oAuthRedirectUrlProvider = oAuthRedirectUrlProvider;
    }

    /// <summary>
    /// When no sign-in has started this returns null itself rather than a task yielding null, so
    /// callers must null-check before awaiting.
    /// </summary>
    public Task<string> GetCurrentAuthorizationUrl()
    {
        return receiver?.GetAuthorizationUrl();
    }

    public async Task<OAuthResult> SendAuthenticateRequest(
        Enums.ServerProviderType serverProviderType,
        string successHtml,
        string errorHtml,
        string loginHint,
        CancellationToken cancellationToken)
    {
        OAuthProvider oAuthProvider = oAuthProviderService.GetProvider(serverProviderType);
        // An unknown provider throws a plain Exception here, whereas GetAuthPersonalData returns
        // null and the refresh methods throw ApplicationException.
        if (oAuthProvider == null)
        {
            throw new Exception($"Unknown OAuth2 provider: {serverProviderType}");
        }

        // Assigned before the await so GetCurrentAuthorizationUrl can return this receiver's URL
        // while the browser flow is still pending.
        receiver = new OAuthCodeReceiver(
            oAuthProvider,
            oAuthRedirectUrlProvider,
            successHtml,
            errorHtml
        );

        return await receiver.ReceiveCodeAsync(loginHint, cancellationToken);
    }

    public async Task<AuthUserData> GetAuthPersonalData(
        Enums.ServerProviderType serverProviderType,
        string idToken,
        string accessToken)
    {
        AuthUserData userData = null;
        OAuthProvider provider = oAuthProviderService.GetProvider(serverProviderType);
        // An unknown provider yields null instead of throwing.
        if (provider != null)
        {
            // Claims in the ID token are preferred; the network call is made only when the
            // provider returns no data from the token.
            userData = provider.GetUserData(idToken);
            if (userData == null)
            {
                userData = await GetUserData(provider.UserDataEndpoint, accessToken);
            }
        }

        return userData;
    }

    /// <summary>
    /// Sends a GET with a Bearer access token and builds user data from the JSON reply; any
    /// WebException ends with null.
    /// </summary>
    private async Task<AuthUserData> GetUserData(string userDataEndpoint, string accessToken)
    {
        AuthUserData authUserData = null;

        HttpWebRequest userDataRequest = (HttpWebRequest)WebRequest.Create(userDataEndpoint);
        userDataRequest.Method = "GET";
        userDataRequest.Headers.Add("Authorization", $"Bearer {accessToken}");

        try
        {
            using WebResponse userDataResponse = await userDataRequest.GetResponseAsync();
            using StreamReader userDataResponseReader = new(userDataResponse.GetResponseStream());
            string data = await userDataResponseReader.ReadToEndAsync();
            var dataDic = JsonConvert.DeserializeObject<Dictionary<string, object>>(data);

            // The "email" key wins; otherwise the "preferred" entry of the "emails" object is
            // used, and the email stays empty when that entry is missing or empty.
            var email = string.Empty;
            if (dataDic.TryGetValue("email", out var emailVal))
            {
                email = emailVal.ToString();
            }
            else
            {
                // The nested value was deserialized as a JSON object, so its text form is parsed
                // again to query it.
                var emails = Newtonsoft.Json.Linq.JObject.Parse(dataDic["emails"].ToString());
                if (emails != null)
                {
                    var preferred = (string)emails.SelectToken("$.preferred");
                    if (!string.IsNullOrEmpty(preferred))
                    {
                        email = preferred;
                    }
                }
            }

            authUserData = new AuthUserData
            {
                EmailAddress = email,
                DisplayName = dataDic["name"].ToString(),
            };
        }
        catch (WebException ex)
        {
            // Only protocol errors, where the server answered with an error status, have their
            // status and body logged; connection failures return null without logging.
            if (ex.Status == WebExceptionStatus.ProtocolError)
            {
                if (ex.Response is HttpWebResponse response)
                {
                    logger.LogDebug($"HTTP: {response.StatusCode}");
                    using var responseReader = new StreamReader(response.GetResponseStream());
                    string data = await responseReader.ReadToEndAsync();
                    logger.LogDebug($"Response: {data}");
                }
            }
        }

        return authUserData;
    }

    /// <summary>
    /// Blocking refresh that posts the provider's refresh body to its token endpoint and maps the
    /// JSON reply into an OAuthResult.
    /// </summary>
    public OAuthResult RefreshAccessToken(Enums.ServerProviderType serverProviderType, string refreshToken)
    {
        logger.LogDebug($"OAuthService.RefreshAccessToken invoked");
        OAuthResult result = null;

        OAuthProvider oAuthProvider = oAuthProviderService.GetProvider(serverProviderType);
        if (oAuthProvider != null)
        {
            HttpWebRequest refreshAccessTokenRequest = (HttpWebRequest)WebRequest.Create(oAuthProvider.TokenEndpoint);
            refreshAccessTokenRequest.Method = "POST";

            // Headers depend on provider flags.
            if (oAuthProvider.WebRequestRequiresAcceptHeader)
            {
                refreshAccessTokenRequest.Accept = "text/html,application/xhtml+xml,application/xml;q=0.9,*/*;q=0.8";
            }

            if (oAuthProvider.WebRequestRequiresBasicAuthorizationHeader)
            {
                // The client id and secret are joined with a colon, UTF-8 encoded and Base64
                // encoded for the Basic scheme.
                byte[] credBytes = Encoding.UTF8.GetBytes(oAuthProvider.ClientId + ":" + oAuthProvider.ClientSecret);
                refreshAccessTokenRequest.Headers.Add("Authorization", "Basic " + Convert.ToBase64String(credBytes));
            }

            // The body is sent before the try block, so errors while writing it propagate to the
            // caller instead of being caught below.
            SetRefreshTokenBody(refreshAccessTokenRequest, oAuthProvider.GetRefreshTokenRequestBody(refreshToken));

            try
            {
                using WebResponse refreshAccessTokenResponse = refreshAccessTokenRequest.GetResponse();
                using StreamReader refreshAccessTokenResponseReader = new(refreshAccessTokenResponse.GetResponseStream());
                string response = refreshAccessTokenResponseReader.ReadToEnd();
                // Values are read as strings, so expires_in is parsed afterwards; a reply of 3600
                // gives ExpiresIn 3600.
                var responseObject = JsonConvert.DeserializeObject<Dictionary<string, string>>(response);

                logger.LogDebug($"OAuthService.RefreshAccessToken - received new AccessToken.");
                result = new OAuthResult(serverProviderType)
                {
                    Token = responseObject["access_token"],
                    RefreshToken = responseObject.TryGetValue("refresh_token", out var refreshTokenReceived) ? refreshTokenReceived : null,
                    ExpiresIn = int.Parse(responseObject["expires_in"])
                };
            }
            catch (WebException webEx)
            {
                if (webEx.Status == WebExceptionStatus.ProtocolError)
                {
                    if (webEx.Response is HttpWebResponse response)
                    {
                        logger.LogDebug($"HTTP Code: {response.StatusCode}");
                        using var responseReader = new StreamReader(response.GetResponseStream());
                        string responseText = responseReader.ReadToEnd();
                        logger.LogDebug($"Response Text: {responseText}");
                        // The match is on that exact character sequence with no spaces around the
                        // colon.
                        if (responseText.Contains("\"error\":\"invalid_grant\""))
                        {
                            // An empty Token with ExpiresIn 0 marks a rejected refresh token,
                            // while every other failure leaves the result null.
                            result = new OAuthResult(oAuthProvider.ServerProviderType)
                            {
                                Token = string.Empty,
                                ExpiresIn = 0
                            };
                        }
                    }
                }
            }
        }
        else
        {
            // An unknown provider throws.
            throw new ApplicationException("Provider '" + serverProviderType + "' not supported");
        }

        return result;
    }

    /// <summary>
    /// Async counterpart of RefreshAccessToken, except that the Accept header is set for every
    /// provider and no Basic authorization header is added.
    /// </summary>
    public async Task<OAuthResult> RefreshAccessTokenAsync(Enums.ServerProviderType serverProviderType, string refreshToken)
    {
        OAuthResult result = null;

        OAuthProvider oAuthProvider = oAuthProviderService.GetProvider(serverProviderType);
        if (oAuthProvider != null)
        {
            HttpWebRequest refreshAccesTokenRequest = (HttpWebRequest)WebRequest.Create(oAuthProvider.TokenEndpoint);
            refreshAccesTokenRequest.Method = "POST";
            refreshAccesTokenRequest.Accept = "text/html,application/xhtml+xml,application/xml;q=0.9,*/*;q=0.8";

            SetRefreshTokenBody(refreshAccesTokenRequest, oAuthProvider.GetRefreshTokenRequestBody(refreshToken));

            try
            {
                using WebResponse refreshAccesTokenResponse = await refreshAccesTokenRequest.GetResponseAsync();
                using StreamReader refreshAccesTokenResponseReader = new(refreshAccesTokenResponse.GetResponseStream());
                string response = await refreshAccesTokenResponseReader.ReadToEndAsync();
                var responseObject = JsonConvert.DeserializeObject<Dictionary<string, string>>(response);

                result = new OAuthResult(oAuthProvider.ServerProviderType)
                {
                    Token = responseObject["access_token"],
                    RefreshToken = responseObject.TryGetValue("refresh_token", out var refreshTokenReceived) ? refreshTokenReceived : null,
                    ExpiresIn = int.Parse(responseObject["expires_in"])
                };
            }
            catch (WebException webEx)
            {
                if (webEx.Status == WebExceptionStatus.ProtocolError)
                {
                    if (webEx.Response is HttpWebResponse response)
                    {
                        logger.LogDebug($"HTTP Code: {response.StatusCode}");
                        using var responseReader = new StreamReader(response.GetResponseStream());
                        string responseText = await responseReader.ReadToEndAsync();
                        logger.LogDebug($"Response Text: {responseText}");
                        if (responseText.Contains("\"error\":\"invalid_grant\""))
                        {
                            result = new OAuthResult(oAuthProvider.ServerProviderType)
                            {
                                Token = string.Empty,
                                ExpiresIn = 0
                            };
                        }
                    }
                }
            }
        }
        else
        {
            throw new ApplicationException("Provider '" + serverProviderType + "' not supported");
        }

        return result;
    }

    /// <summary>
    /// ContentLength is set before the request stream is opened, and the stream is closed so the
    /// body is complete before the response is requested.
    /// </summary>
    private void SetRefreshTokenBody(HttpWebRequest userDataRequest, string refreshTokenBody)
    {
        userDataRequest.ContentType = "application/x-www-form-urlencoded; charset=utf-8";
        var postingData = Encoding.UTF8.GetBytes(refreshTokenBody);
        userDataRequest.ContentLength = postingData.Length;
        var tokenRequestBodyStream = userDataRequest.GetRequestStream();
        tokenRequestBodyStream.Write(postingData, 0, postingData.Length);
        tokenRequestBodyStream.Close();
    }
}
