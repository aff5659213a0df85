namespace OfficeSuite.BrivoVia.FileTransfer;

/// <summary>
/// The User-Agent of the product's transfers: its name and version, e.g. "OfficeSuite/5.1.2".
/// </summary>
public class HttpRequestHeaderUserAgent : IHttpRequestHeaderUserAgent
{
    private readonly string agent;

    public HttpRequestHeaderUserAgent(string productName, string productVersion)
    {
        agent = $"{productName}/{productVersion}";
    }

    public string GetAgent() => agent;
}
