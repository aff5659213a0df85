/*
 * Discovers a Microsoft 365 Graph configuration for an address by fetching an autodiscover JSON
 * document and following its redirects by hand. DiscoverAsync sends each request through
 * GetAutodiscoverResponseAsync, which turns off automatic redirects so every 302 comes back to the
 * loop. There, ResolveLocation and IsHttps decide whether to follow it. A 200 body goes to
 * TryParseServerConfiguration, which yields a Graph configuration only for an EWS answer whose Url
 * ExchangeOnlineHosts accepts. Failures, refused redirects and timeouts are logged and end in an
 * empty list rather than an exception.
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
    internal class GraphOffice365AutoConfigurationSource : IAutoConfigurationSource
    {
        /// <summary>
        /// Number of redirects followed: the loop makes up to MaxRedirects + 1 requests, so with 10
        /// it issues at most 11 GETs before giving up.
        /// </summary>
        private const int MaxRedirects = 10;
        /// <summary>
        /// This endpoint goes into every configuration this source returns; the Url from the
        /// response only decides whether one is returned and is not used as the endpoint.
        /// </summary>
        private const string GraphEndpointWorldwide = "https://graph.microsoft.com/v1.0";

        private readonly ILogger logger;
        /// <summary>
        /// Receives the handler built for each request, so that handler's settings (no automatic
        /// redirect, decompression) apply to the client it returns.
        /// </summary>
        private readonly Func<HttpMessageHandler, HttpClient> httpClientFactory;
        private readonly IServerConfigurationUrl serverConfigurationUrl;

        public GraphOffice365AutoConfigurationSource(ILogger logger,
                                                     Func<HttpMessageHandler, HttpClient> httpClientFactory,
                                                     IServerConfigurationUrl serverConfigurationUrl)
        {
            this.logger = logger;
            this.httpClientFactory = httpClientFactory;
            this.serverConfigurationUrl = serverConfigurationUrl;
        }

        /// <summary>
        /// Returns zero or one configuration, because the loop adds at most one entry, on a 200
        /// response, and stops right after it.
        /// </summary>
        public async Task<IEnumerable<ServerConfiguration>> DiscoverAsync(EmailAddress email,
                                                                          CancellationToken cancellationToken)
        {
            var configurations = new List<ServerConfiguration>();

            // One 10-second budget covers the whole redirect chain, not each hop; linking it with
            // the caller's token lets either one cancel the request in flight.
            using var timeoutCts = new CancellationTokenSource(TimeSpan.FromSeconds(10));
            using var linkedCts = CancellationTokenSource.CreateLinkedTokenSource(timeoutCts.Token, cancellationToken);

            try
            {
                string currentUrl = serverConfigurationUrl.GetUrl(email);
                bool resolved = false;

                // hop counts followed redirects; each pass makes one request and then either stops
                // (resolved) or moves currentUrl to the redirect target.
                for (int hop = 0; hop <= MaxRedirects; hop++)
                {
                    using HttpResponseMessage response = await GetAutodiscoverResponseAsync(currentUrl, linkedCts.Token);

                    // Any 200 ends the chain, even when the body is not a usable configuration, in
                    // which case the result stays empty.
                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        string responseText = await response.Content.ReadAsStringAsync();

                        if (TryParseServerConfiguration(responseText, out ServerConfiguration serverConfiguration))
                        {
                            configurations.Add(serverConfiguration);
                        }

                        resolved = true;
                    }
                    else if (IsRedirect(response.StatusCode) && response.Headers.Location != null)
                    {
                        // Protect against HTTPS->HTTP redirect downgrades.
                        string target = ResolveLocation(currentUrl, response.Headers.Location);
                        // Only absolute https targets are followed; a 302 from https to http, for
                        // example, sets resolved and ends discovery with no configuration.
                        if (IsHttps(target))
                        {
                            logger.LogInfo($"GraphOffice365AutoConfigurationSource.DiscoverAsync: redirect hop {hop + 1}. From: {currentUrl}, Status: {(int)response.StatusCode} {response.StatusCode}, To: {target}");
                            currentUrl = target;
                        }
                        else
                        {
                            logger.LogInfo($"GraphOffice365AutoConfigurationSource.DiscoverAsync: refusing non-HTTPS redirect. From: {currentUrl}, Status: {(int)response.StatusCode} {response.StatusCode}, To: {target}");
                            resolved = true;
                        }
                    }
                    else
                    {
                        string location = response.Headers.Location?.ToString();
                        logger.LogInfo($"GraphOffice365AutoConfigurationSource.DiscoverAsync: non-OK response. Url: {currentUrl}, Status: {(int)response.StatusCode} {response.StatusCode}, Location: {location}");
                        // Other statuses, and a 302 without a Location header, end the loop with
                        // nothing added.
                        resolved = true;
                    }

                    if (resolved)
                    {
                        break;
                    }
                }

                // Reached only when every pass followed a redirect, i.e. the 11th response was
                // still an https 302.
                if (!resolved)
                {
                    logger.LogInfo($"GraphOffice365AutoConfigurationSource.DiscoverAsync: redirect cap ({MaxRedirects}) exceeded. Last Url: {currentUrl}");
                }
            }
            catch (OperationCanceledException)
            {
                // Logs only when the 10-second timer has fired; any other cancellation is
                // swallowed without a log entry and the empty list is returned.
                if (timeoutCts.Token.IsCancellationRequested)
                {
                    logger.LogInfo("GraphOffice365AutoConfigurationSource: DiscoverAsync - cancelled by timeout.");
                }
            }
            catch (Exception exp)
            {
                // Covers network errors and a base URL that ResolveLocation cannot parse, so
                // DiscoverAsync never throws to its caller.
                logger.LogInfo($"GraphOffice365AutoConfigurationSource.DiscoverAsync: {exp.Message}");
            }

            return configurations;
        }

        private async Task<HttpResponseMessage> GetAutodiscoverResponseAsync(string uri,
                                                                             CancellationToken cancellationToken)
        {
            // Each request gets a fresh handler with AllowAutoRedirect off, so HttpClient hands
            // back each 302 and DiscoverAsync can check the target's scheme before following it.
            var httpClientHandler = new HttpClientHandler()
            {
                AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate,
                AllowAutoRedirect = false
            };

            using HttpClient client = httpClientFactory(httpClientHandler);
            // Sets a fixed User-Agent on the client created for this one request.
            client.DefaultRequestHeaders.UserAgent.ParseAdd("ElranexMail");
            return await client.GetAsync(uri, cancellationToken);
        }

        /// <summary>
        /// Expects a JSON object with Protocol and Url fields. Returns true only when Protocol is
        /// exactly "EWS" (case-sensitive), Url is non-empty and ExchangeOnlineHosts.IsWorldwideHost
        /// accepts it; for example, a Protocol of "AutodiscoverV1" returns false without logging.
        /// </summary>
        private bool TryParseServerConfiguration(string responseText,
                                                 out ServerConfiguration configuration)
        {
            bool hasParsedConfiguration = false;
            configuration = null;

            if (!string.IsNullOrEmpty(responseText))
            {
                try
                {
                    // Malformed JSON throws here; the catch logs it and the method returns false.
                    JObject metadata = JObject.Parse(responseText);
                    if (metadata != null)
                    {
                        string protocol = (string)metadata.SelectToken("$.Protocol");

                        if (!string.IsNullOrEmpty(protocol) && protocol == "EWS")
                        {
                            string url = (string)metadata.SelectToken("$.Url");

                            if (!string.IsNullOrEmpty(url))
                            {
                                // Only redirect to Graph for recognized Microsoft 365 hosts.
                                // Anything else (hosted Exchange behind Outlook.com, GCC High, DoD,
                                // China 21Vianet, arbitrary enterprise domains) must bail out so
                                // the heuristic step 3 can keep probing.
                                if (ExchangeOnlineHosts.IsWorldwideHost(url))
                                {
                                    configuration = new GraphServerConfiguration(GraphEndpointWorldwide, supportsOAuth: true);
                                    hasParsedConfiguration = true;
                                }
                                else
                                {
                                    logger.LogInfo($"GraphOffice365AutoConfigurationSource: EWS URL '{url}' is not a recognized M365 worldwide host; bailing out so heuristic step 3 can run instead.");
                                }
                            }
                        }
                    }
                }
                catch (Exception exp)
                {
                    logger.LogInfo($"GraphOffice365AutoConfigurationSource.TryParseServerConfiguration: {exp.Message}");
                }
            }

            return hasParsedConfiguration;
        }

        /// <summary>
        /// Treats only 302 Found as a redirect; other 3xx codes such as 301 or 307 fall into the
        /// non-OK branch and end discovery.
        /// </summary>
        private static bool IsRedirect(HttpStatusCode statusCode)
        {
            return statusCode == HttpStatusCode.Found;
        }

        private static string ResolveLocation(string baseUri,
                                              Uri location)
        {
            if (location.IsAbsoluteUri == true)
            {
                return location.ToString();
            }
            else
            {
                // new Uri(baseUri) throws if the base is not absolute; the catch in DiscoverAsync
                // handles it.
                return new Uri(new Uri(baseUri), location).ToString();
            }
        }

        /// <summary>
        /// Returns false for anything that is not an absolute URI with the https scheme, including
        /// relative strings and http URLs.
        /// </summary>
        private static bool IsHttps(string uri)
        {
            bool isHttps = false;

            if (Uri.TryCreate(uri, UriKind.Absolute, out Uri parsed) && parsed.Scheme == Uri.UriSchemeHttps)
            {
                isHttps = true;
            }

            return isHttps;
        }
    }
}
