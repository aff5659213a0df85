/*
 * Immutable descriptions of a discovered mail server: its type, host, port and socket type. The
 * Exchange and Graph subclasses fix their type, port and socket type, and add an OAuth flag and an
 * optional autodiscover URL.
 */
using OfficeSuite.Mail.Common.Enums;

namespace OfficeSuite.Mail.AutoConfiguration;

public class ServerConfiguration
{
    public ServerConfiguration(
        ServerType serverType,
        string host,
        int port,
        SocketType socketType)
    {
        ServerType = serverType;
        Host = host;
        Port = port;
        SocketType = socketType;
    }

    public ServerType ServerType { get; }
    public string Host { get; }
    public int Port { get; }
    public SocketType SocketType { get; }
}

public class ExchangeServerConfiguration : ServerConfiguration
{
    /// <summary>
    /// `Port` is always 0 and `SocketType` is always SSL for this type, so code reading `Port` from
    /// a base-typed reference gets 0 rather than a real port.
    /// </summary>
    public ExchangeServerConfiguration(
        string host,
        bool supportsOAuth,
        string? autoDiscoverUrl = null)
        : base(ServerType.Exchange, host, port: 0, SocketType.SSL)
    {
        SupportsOAuth = supportsOAuth;
        AutoDiscoverUrl = autoDiscoverUrl;
    }

    public bool SupportsOAuth { get; }
    public string? AutoDiscoverUrl { get; }
}

public class GraphServerConfiguration : ServerConfiguration
{
    /// <summary>
    /// As with the Exchange subclass, `Port` is fixed at 0 and `SocketType` at SSL; only the
    /// `ServerType` (Graph) differs.
    /// </summary>
    public GraphServerConfiguration(
        string host,
        bool supportsOAuth,
        string? autoDiscoverUrl = null)
        : base(ServerType.Graph, host, port: 0, SocketType.SSL)
    {
        SupportsOAuth = supportsOAuth;
        AutoDiscoverUrl = autoDiscoverUrl;
    }

    public bool SupportsOAuth { get; }
    public string? AutoDiscoverUrl { get; }
}
