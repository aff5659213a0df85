/*
 * Connects and authenticates the outbound connection, cancellably, and reports whether
 * authentication is required.
 */
using System.Threading;

namespace OfficeSuite.Mail.Core
{
    public interface IOutboundConnectionConnector
    {
        void ConnectAndAuthenticate(CancellationToken cancellationToken);

        bool RequiresAuthentication { get; }
    }
}
