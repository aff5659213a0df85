/*
 * Signals that a connection dropped, always wrapping the underlying exception and recording the
 * given cancellation token.
 */
using System;
using System.Threading;

namespace OfficeSuite.Protocols.Http.Exceptions;

public class ConnectionDisconnectedException : ConnectionInterruptedException
{
    public ConnectionDisconnectedException(Exception e, CancellationToken cancellationToken) :
        base("Connection has been disconnected.", e, cancellationToken)
    {
    }
}
