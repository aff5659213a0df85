/*
 * Looks up Exchange server settings for an email address by posting an Autodiscover XML request
 * and reading the XML reply. DiscoverAsync gets an endpoint URL for the address's domain from the
 * URL factory and sends the request through GetExchangeXmlResponseAsync. A successful reply goes
 * to TryParseServerConfiguration. The returned list holds at most one entry: the EWS URL of the
 * first EXCH protocol, or, on a 401 reply, an entry that keeps the request URL. A 10-second
 * timeout is linked with the caller's token, and every exception is logged and swallowed, so a
 * failure returns an empty list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Security;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Serialization;
using OfficeSuite.Framework;
using OfficeSuite.Mail.AutoConfiguration.Factories;
using OfficeSuite.Mail.AutoConfiguration.Interfaces;

namespace OfficeSuite.Mail.AutoConfiguration.Sources;

internal class ExchangeXmlAutoConfigurationSource : IExchangeXmlAutoConfigurationSource
{
    private readonly ILogger logger;
    private readonly Func<HttpMessageHandler, HttpClient> httpClientFactory;
    private readonly IExchangeXmlConfigurationUrlFactory exchangeXmlConfigurationUrlFactory;

    public ExchangeXmlAutoConfigurationSource(ILogger logger, Func<HttpMessageHandler, HttpClient> httpClientFactory, IExchangeXmlConfigurationUrlFactory exchangeXmlConfigurationUrlFactory)
    {
        this.logger = logger;
        this.httpClientFactory = httpClientFactory;
        this.exchangeXmlConfigurationUrlFactory = exchangeXmlConfigurationUrlFactory;
    }

    public async Task<IEnumerable<ServerConfiguration>> DiscoverAsync(EmailAddress email, CancellationToken cancellationToken)
    {
        var result = new List<ServerConfiguration>();

        // Either the 10-second timer or the caller's token cancels the linked token, which is
        // passed to every awaited call below.
        using var cancellationTokenSourceTimeout = new CancellationTokenSource(TimeSpan.FromSeconds(10));
        using var cancellationTokenSourceLinked = CancellationTokenSource.CreateLinkedTokenSource(cancellationTokenSourceTimeout.Token, cancellationToken);
        try
        {
            var url = (await exchangeXmlConfigurationUrlFactory.GetConfigurationUrlAsync(email.Domain, cancellationTokenSourceLinked.Token)).GetUrl(email);
            // Passing null credentials means no Authorization header is added, so this first
            // attempt is always anonymous.
            using var response = await GetExchangeXmlResponseAsync(url, email, null, null, cancellationTokenSourceLinked.Token);

            if (response.IsSuccessStatusCode)
            {
                using var stream = await response.Content.ReadAsStreamAsync();
                if (TryParseServerConfiguration(stream, out var configuration))
                {
                    result.Add(configuration);
                }
            }
            else if (response.StatusCode == HttpStatusCode.Unauthorized)
            {
                // A 401 shows the endpoint exists but wants credentials, so an entry with no EWS
                // URL and the request URL is recorded.
                result.Add(new ExchangeServerConfiguration(null, false, url));
            }
        }
        catch (OperationCanceledException)
        {
            // Only a timeout is logged; cancellation by the caller returns the empty list
            // silently.
            if (cancellationTokenSourceTimeout.Token.IsCancellationRequested)
                logger.LogInfo($"ExchangeXmlAutoConfigurationSource: DiscoverAsync - cancelled by timeout.");
        }
        catch (Exception ex)
        {
            // Other failures are logged at info level and the list is returned empty.
            logger.LogInfo($"ExchangeXmlAutoConfigurationSource.DiscoverAsync: {ex.Message}");
        }

        return result;
    }

    private async Task<HttpResponseMessage> GetExchangeXmlResponseAsync(string url, EmailAddress email, string username, string password, CancellationToken cancellationToken)
    {
        var requestXml = new AutodiscoverRequestXml
        {
            Request = new RequestXml
            {
                AcceptableResponseSchema = "http://schemas.microsoft.com/exchange/autodiscover/outlook/responseschema/2006a",
                EMailAddress = email.ToString()
            }
        };

        using var stream = new MemoryStream();
        new XmlSerializer(typeof(AutodiscoverRequestXml)).Serialize(stream, requestXml);
        // The serializer leaves the position at the end of the stream, so it is rewound; otherwise
        // StreamContent would send an empty body.
        stream.Position = 0;

        using var content = new StreamContent(stream);
        content.Headers.ContentType = new MediaTypeHeaderValue("text/xml");

        var request = new HttpRequestMessage(HttpMethod.Post, url)
        {
            Content = content,
            Headers = {
                Accept =
                {
                    new MediaTypeWithQualityHeaderValue("application/xml"),
                    new MediaTypeWithQualityHeaderValue("text/xml")
                }
            }
        };

        // Basic authentication is added only when both username and password are non-empty.
        if (!string.IsNullOrEmpty(username) && !string.IsNullOrEmpty(password))
        {
            // For example, "user" and "pw" become "user:pw", encoded as "dXNlcjpwdw==". ASCII
            // encoding turns non-ASCII characters into '?'.
            var authValue = Convert.ToBase64String(Encoding.ASCII.GetBytes($"{username}:{password}"));
            request.Headers.Add("Authorization", $"Basic {authValue}");
        }

        // Redirects are not followed, so a 3xx reply reaches DiscoverAsync as a non-success status
        // and yields nothing. The certificate callback accepts a certificate only when there are
        // no policy errors.
        var handler = new HttpClientHandler
        {
            ServerCertificateCustomValidationCallback = (requestMessage, cert, chain, policyErrors) => {
                return policyErrors == SslPolicyErrors.None;
            },
            AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate,
            AllowAutoRedirect = false,
        };

        using var httpClient = httpClientFactory.Invoke(handler);
        // ResponseHeadersRead returns once the headers arrive. The caller owns the response,
        // disposes it and reads the body as a stream.
        return await httpClient.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, cancellationToken);
    }

    /// <summary>
    /// Returns true only when the reply has an Account whose Action is "settings" and which lists a
    /// protocol of type "EXCH". Otherwise configuration stays null.
    /// </summary>
    private bool TryParseServerConfiguration(Stream stream, out ServerConfiguration configuration)
    {
        var hasConfiguration = false;
        configuration = null;
        try
        {
            var response = new XmlSerializer(typeof(AutodiscoverResponseXml))
                .Deserialize(stream) as AutodiscoverResponseXml;
            if (response is not null)
            {
                var account = response.OutlookData?.Account;
                if (account is not null)
                {
                    if (account.Action == "settings")
                    {
                        // The first EXCH protocol wins. Its EwsUrl is taken as is and may be null
                        // if the element was absent.
                        foreach (var protocol in account.Protocol)
                        {
                            if (protocol.Type == "EXCH")
                            {
                                configuration = new ExchangeServerConfiguration(protocol.EwsUrl, false, null);
                                hasConfiguration = true;
                                break;
                            }
                        }
                    }

                }
                else if (response.ErrorResponse is not null)
                {
                    // This branch runs only when there is no Account, so an error reply is logged
                    // instead of parsed.
                    logger.LogInfo($"ExchangeXmlAutoConfigurationSource.DiscoverAsync: Error in XML response: Code: {response.ErrorResponse.Error.ErrorCode}, Error: {response.ErrorResponse.Error.Message}");
                }
                else if (response.OutlookData is not null && account is null)
                {
                    logger.LogInfo($"ExchangeXmlAutoConfigurationSource.DiscoverAsync: OutlookData found.");
                }
            }
        }
        catch (Exception ex)
        {
            // Malformed or unexpected XML is logged here and the method returns false.
            logger.LogInfo($"ExchangeXmlAutoConfigurationSource.TryParseServerConfiguration: {ex.Message}");
        }

        return hasConfiguration;
    }
}

/// <summary>
/// Public fields map to child elements of the same name in the response schema namespace. Here only
/// Type and EwsUrl are read. The int fields need numeric text, or deserialization throws.
/// </summary>
[XmlRoot(ElementName = "Protocol", Namespace = "http://schemas.microsoft.com/exchange/autodiscover/outlook/responseschema/2006a")]
public class ProtocolXml
{
    public string Type;
    public string Server;
    public string ServerDN;
    public string ServerVersion;
    public string MdbDN;
    public string ASUrl;
    public string OOFUrl;
    public string OABUrl;
    public string UMUrl;
    public string EwsUrl;
    public int Port;
    public int DirectoryPort;
    public int ReferralPort;
    public string FBPublish;
    public string SSL;
    public string Encryption;
    public string TTL;
    public string AuthRequired;
    public string AuthPackage;
    public string CertPrincipalName;
    public string LoginName;
    public string DomainRequired;
    public string DomainName;
    public string UsePOPAuth;

    /// <summary>
    /// Child elements with no matching field are collected here instead of being dropped.
    /// </summary>
    [XmlAnyElement]
    public object[] OtherXml;
}
