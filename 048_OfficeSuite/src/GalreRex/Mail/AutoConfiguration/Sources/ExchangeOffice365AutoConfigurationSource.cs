/*
 * Looks up an Exchange server configuration by sending GET requests to a URL chosen by an injected
 * IServerConfigurationUrl and following 302 redirects by hand. Each hop gets a fresh HttpClient
 * with automatic redirects turned off, so DiscoverAsync can refuse non-HTTPS targets and stop at a
 * hop cap. A 200 response body is parsed as a JSON object and becomes one
 * ExchangeServerConfiguration when Protocol is "EWS" and Url is present. Timeouts, cancellation
 * and errors are logged or swallowed, so the caller gets back either a list with one entry or an
 * empty list.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using OfficeSuite.Framework;
using OfficeSuite.Mail.AutoConfiguration.Interfaces;

namespace OfficeSuite.Mail.AutoConfiguration.Sources
{
    internal class ExchangeOffice365AutoConfigurationSource : IAutoConfigurationSource
    {
        /// <summary>
        /// With hop starting at 0 and the loop running while hop &lt;= 10, at most 11 requests are
        /// sent and at most 10 redirects are followed; a redirect in the 11th response ends the
        /// loop with done still false.
        /// </summary>
        private const int MaxRedirects = 10;

        private readonly ILogger logger;
        /// <summary>
        /// Called once per request with a new handler; the client it returns is disposed after that
        /// request.
        /// </summary>
        private readonly Func<HttpMessageHandler, HttpClient> httpClientFactory;

        private readonly IServerConfigurationUrl serverConfigurationUrl;

        public ExchangeOffice365AutoConfigurationSource(
            ILogger logger,
            Func<HttpMessageHandler, HttpClient> httpClientFactory,
            IServerConfigurationUrl serverConfigurationUrl)
        {
            this.logger = logger;
            this.httpClientFactory = httpClientFactory;
            this.serverConfigurationUrl = serverConfigurationUrl;
        }

        public async Task<IEnumerable<ServerConfiguration>> DiscoverAsync(
            EmailAddress email,
            CancellationToken cancellationToken)
        {
            var serverConfigurations = new List<ServerConfiguration>();

            // One 10-second budget covers all hops together, and it is linked with the caller's
            // token so either one can cancel a request.
            using var timeoutCts = new CancellationTokenSource(TimeSpan.FromSeconds(10));
            using var linkedCts = CancellationTokenSource.CreateLinkedTokenSource(
                timeoutCts.Token, cancellationToken);

            try
            {
                var uri = serverConfigurationUrl.GetUrl(email);

                bool done = false;
                int hop = 0;
                while (hop <= MaxRedirects && !done)
                {
                    using var response = await GetExchangeOffice365ResponseAsync(
                        uri, linkedCts.Token);

                    // A 200 ends the loop whether or not parsing succeeds, so a body that cannot
                    // be parsed yields an empty result and no further hops.
                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        var responseText = await response.Content.ReadAsStringAsync();
                        if (TryParseServerConfiguration(responseText, out var serverConfig))
                        {
                            serverConfigurations.Add(serverConfig);
                        }
                        done = true;
                    }
                    else if (IsRedirect(response.StatusCode) && response.Headers.Location != null)
                    {
                        var resolved = ResolveLocation(uri, response.Headers.Location);
                        // A redirect that would move to HTTP or to an unparsable target is not
                        // followed, and no configuration is returned.
                        if (IsHttps(resolved))
                        {
                            logger.LogInfo(
                                $"ExchangeOffice365AutoConfigurationSource.DiscoverAsync: redirect hop {hop + 1}. From: {uri}, Status: {(int)response.StatusCode} {response.StatusCode}, To: {resolved}");
                            uri = resolved;
                        }
                        else
                        {
                            logger.LogInfo(
                                $"ExchangeOffice365AutoConfigurationSource.DiscoverAsync: refusing non-HTTPS redirect. From: {uri}, Status: {(int)response.StatusCode} {response.StatusCode}, To: {resolved}");
                            done = true;
                        }
                    }
                    else
                    {
                        var locationHeaderValue = response.Headers.Location?.ToString();
                        logger.LogInfo(
                            $"ExchangeOffice365AutoConfigurationSource.DiscoverAsync: non-OK response. Url: {uri}, Status: {(int)response.StatusCode} {response.StatusCode}, Location: {locationHeaderValue}");
                        done = true;
                    }

                    // Counts every request sent, not only redirects, which is why the cap check
                    // uses <=.
                    hop++;
                }

                // done is false here only when the loop stopped because the hop limit was reached.
                if (!done)
                {
                    logger.LogInfo(
                        $"ExchangeOffice365AutoConfigurationSource.DiscoverAsync: redirect cap ({MaxRedirects}) exceeded. Last Url: {uri}");
                }
            }
            catch (OperationCanceledException)
            {
                // Cancellation by the caller's token is swallowed without a log entry; in both
                // cases the empty list is returned instead of an exception.
                if (timeoutCts.Token.IsCancellationRequested)
                {
                    logger.LogInfo(
                        "ExchangeOffice365AutoConfigurationSource: DiscoverAsync - cancelled by timeout.");
                }
            }
            catch (Exception ex)
            {
                // Network failures and malformed redirect URIs, for example a base URI that new
                // Uri rejects in ResolveLocation, end up here, so DiscoverAsync does not throw
                // these to its caller.
                logger.LogInfo($"ExchangeOffice365AutoConfigurationSource.DiscoverAsync: {ex.Message}");
            }

            return serverConfigurations;
        }

        private async Task<HttpResponseMessage> GetExchangeOffice365ResponseAsync(
            string uri,
            CancellationToken cancellationToken)
        {
            // Turning off auto-redirect makes the 302 visible to DiscoverAsync, so its HTTPS check
            // and hop cap apply to every step.
            var handler = new HttpClientHandler
            {
                AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate,
                AllowAutoRedirect = false
            };

            // The client is disposed when this method returns, but the response is handed back and
            // disposed by the using in DiscoverAsync.
            using var client = httpClientFactory(handler);
            client.DefaultRequestHeaders.UserAgent.ParseAdd("LorvoTec");
            return await client.GetAsync(uri, cancellationToken);
        }

        /// <summary>
        /// Returns true only for a JSON object whose Protocol is exactly "EWS" and whose Url is
        /// non-empty; invalid JSON or a non-object root makes JObject.Parse throw, which is logged,
        /// and false is returned.
        /// </summary>
        private bool TryParseServerConfiguration(string responseText, out ServerConfiguration configuration)
        {
            var result = false;
            configuration = null;

            if (!string.IsNullOrEmpty(responseText))
            {
                try
                {
                    var xmlServerConfigJson = JObject.Parse(responseText);
                    if (xmlServerConfigJson != null)
                    {
                        var protocol = (string) xmlServerConfigJson.SelectToken("$.Protocol");
                        if (!string.IsNullOrEmpty(protocol) && protocol == "EWS")
                        {
                            var url = (string) xmlServerConfigJson.SelectToken("$.Url");
                            if (!string.IsNullOrEmpty(url))
                            {
                                // The second argument records whether the discovered URL belongs
                                // to a worldwide Exchange Online host, as decided by
                                // ExchangeOnlineHosts.
                                configuration = new ExchangeServerConfiguration(
                                    url,
                                    ExchangeOnlineHosts.IsWorldwideHost(url));
                                result = true;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    logger.LogInfo($"ExchangeOffice365AutoConfigurationSource.TryParseServerConfiguration: {ex.Message}");
                }
            }

            return result;
        }

        private static bool IsRedirect(HttpStatusCode statusCode)
        {
            return statusCode == HttpStatusCode.Found;
        }

        /// <summary>
        /// An absolute Location is used as it is; a relative one is resolved against the current
        /// URI, so "../x" from path "/a/b/c" becomes "/a/x" on the same host.
        /// </summary>
        private static string ResolveLocation(string baseUri, Uri location)
        {
            if (location.IsAbsoluteUri)
            {
                return location.ToString();
            }

            return new Uri(new Uri(baseUri), location).ToString();
        }

        /// <summary>
        /// False for relative or unparsable strings and for any scheme other than https.
        /// </summary>
        private static bool IsHttps(string uri)
        {
            var result = false;
            if (Uri.TryCreate(uri, UriKind.Absolute, out var parsed) && parsed.Scheme == Uri.UriSchemeHttps)
            {
                result = true;
            }

            return result;
        }
    }
}
