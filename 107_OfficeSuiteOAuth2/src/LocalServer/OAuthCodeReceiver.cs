using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using OfficeSuite.OAuth2.Providers;

namespace OfficeSuite.OAuth2.LocalServer;

/// <summary>
/// One browser sign-in: a server on 127.0.0.1 waits for the provider's redirect, answers the
/// browser with the success or error page, and trades the code it brought for tokens (PKCE, with
/// a state value that the redirect must return).
/// </summary>
internal class OAuthCodeReceiver
{
    private readonly OAuthProvider provider;
    private readonly IOAuthRedirectUrlProvider redirectUrlProvider;
    private readonly string successHtml;
    private readonly string errorHtml;
    private readonly TaskCompletionSource<string> authorizationUrl = new();

    public OAuthCodeReceiver(OAuthProvider provider, IOAuthRedirectUrlProvider redirectUrlProvider, string successHtml, string errorHtml)
    {
        this.provider = provider;
        this.redirectUrlProvider = redirectUrlProvider;
        this.successHtml = successHtml;
        this.errorHtml = errorHtml;
    }

    /// <summary>
    /// Completes once the local server listens and the address is known.
    /// </summary>
    public Task<string> GetAuthorizationUrl() => authorizationUrl.Task;

    /// <summary>
    /// Null when the provider reports an error or the redirect's state is not this sign-in's.
    /// Throws CannotStartHttpServerException when no local server can listen, and
    /// OperationCanceledException when cancelled before the redirect arrives.
    /// </summary>
    public async Task<OAuthResult> ReceiveCodeAsync(string loginHint, CancellationToken cancellationToken)
    {
        string localServerUrl = $"http://{IPAddress.Loopback}:{GetFreePort()}/";
        var listener = new HttpListener();
        listener.Prefixes.Add(localServerUrl);
        try
        {
            listener.Start();
        }
        catch (Exception ex) when (ex is HttpListenerException || ex is InvalidOperationException)
        {
            authorizationUrl.TrySetException(ex);
            throw new CannotStartHttpServerException($"Cannot listen on {localServerUrl}", ex);
        }

        try
        {
            string redirectUri = redirectUrlProvider.GetRedirectUrl(provider, localServerUrl);
            string codeVerifier = Base64Url(RandomBytes(32));
            string codeChallenge;
            using (var sha256 = SHA256.Create())
            {
                codeChallenge = Base64Url(sha256.ComputeHash(Encoding.ASCII.GetBytes(codeVerifier)));
            }

            string state = Base64Url(RandomBytes(16));
            string url = provider.GetAuthorizationUrl(redirectUri, codeChallenge, state, loginHint ?? string.Empty);
            authorizationUrl.TrySetResult(url);
            OpenBrowser(url);

            using (cancellationToken.Register(listener.Stop))
            {
                while (true)
                {
                    HttpListenerContext context;
                    try
                    {
                        context = await listener.GetContextAsync();
                    }
                    catch (Exception) when (cancellationToken.IsCancellationRequested)
                    {
                        throw new OperationCanceledException(cancellationToken);
                    }

                    var query = context.Request.QueryString;
                    string code = query["code"];
                    string error = query["error"];
                    if (code == null && error == null)
                    {
                        // Not the redirect (e.g. the browser asking for an icon).
                        context.Response.StatusCode = (int)HttpStatusCode.NotFound;
                        context.Response.Close();
                        continue;
                    }

                    bool accepted = code != null && query["state"] == state;
                    Respond(context.Response, accepted ? successHtml : errorHtml);
                    return accepted ? await ExchangeCodeAsync(code, codeVerifier, redirectUri, cancellationToken) : null;
                }
            }
        }
        finally
        {
            listener.Close();
        }
    }

    private async Task<OAuthResult> ExchangeCodeAsync(string code, string codeVerifier, string redirectUri, CancellationToken cancellationToken)
    {
        var request = (HttpWebRequest)WebRequest.Create(provider.TokenEndpoint);
        request.Method = "POST";
        request.ContentType = "application/x-www-form-urlencoded; charset=utf-8";
        if (provider.WebRequestRequiresBasicAuthorizationHeader)
        {
            request.Headers.Add("Authorization", "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(provider.ClientId + ":" + provider.ClientSecret)));
        }

        byte[] body = Encoding.UTF8.GetBytes(provider.GetTokenRequestBody(code, codeVerifier, redirectUri));
        request.ContentLength = body.Length;
        using (Stream requestStream = await request.GetRequestStreamAsync())
        {
            await requestStream.WriteAsync(body, 0, body.Length, cancellationToken);
        }

        using WebResponse response = await request.GetResponseAsync();
        using var reader = new StreamReader(response.GetResponseStream());
        var values = JsonConvert.DeserializeObject<Dictionary<string, object>>(await reader.ReadToEndAsync());

        return new OAuthResult(provider.ServerProviderType)
        {
            Token = values["access_token"].ToString(),
            RefreshToken = values.TryGetValue("refresh_token", out var refreshToken) ? refreshToken?.ToString() : null,
            IdToken = values.TryGetValue("id_token", out var idToken) ? idToken?.ToString() : null,
            ExpiresIn = values.TryGetValue("expires_in", out var expiresIn) ? Convert.ToInt32(expiresIn) : 0,
        };
    }

    private static void Respond(HttpListenerResponse response, string html)
    {
        byte[] page = Encoding.UTF8.GetBytes(html ?? string.Empty);
        response.ContentType = "text/html; charset=utf-8";
        response.ContentLength64 = page.Length;
        response.OutputStream.Write(page, 0, page.Length);
        response.Close();
    }

    /// <summary>
    /// Where no browser can be started the sign-in still goes on: the address is shown to the
    /// user through GetAuthorizationUrl.
    /// </summary>
    private static void OpenBrowser(string url)
    {
        try
        {
            Process.Start(new ProcessStartInfo(url) { UseShellExecute = true })?.Dispose();
        }
        catch (Exception ex)
        {
            Trace.WriteLine($"OAuthCodeReceiver: cannot open the browser: {ex.Message}");
        }
    }

    private static int GetFreePort()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }

    private static byte[] RandomBytes(int count)
    {
        var bytes = new byte[count];
        using (var random = RandomNumberGenerator.Create())
        {
            random.GetBytes(bytes);
        }

        return bytes;
    }

    private static string Base64Url(byte[] bytes) => Convert.ToBase64String(bytes).TrimEnd('=').Replace('+', '-').Replace('/', '_');
}
