/*
 * Pairs the HTTP methods allowed on a resource with the server's DAV capabilities.
 */
namespace OfficeSuite.Protocols.Http.Dav.Communication.Options;

public class ResourceOptions
{
    public HttpMethods HttpMethods { get; set; }
    public ServerOptions ServerOptions { get; set; }
}
