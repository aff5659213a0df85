using System.Threading;

namespace OfficeSuite.Mail.Core.Interfaces;

/// <summary>
/// Contract for obtaining access to the inbound connection.
/// </summary>
public interface IInboundConnectionConnector
{
    /// <summary>
    /// Connects and authenticates to the specified connection.
    /// </summary>
    /// <param name="cancellationToken">The cancellation token.</param>
    void ConnectAndAuthenticate(CancellationToken cancellationToken);
}
