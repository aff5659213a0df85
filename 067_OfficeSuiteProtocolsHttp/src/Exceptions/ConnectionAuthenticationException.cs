/*
 * Signals an unauthenticated (401) connection failure, optionally wrapping a cause, and keeps the
 * given cancellation token through the base class.
 */
using System.Threading;

namespace OfficeSuite.Protocols.Http.Exceptions;

public class ConnectionAuthenticationException : ConnectionInterruptedException
{
    public ConnectionAuthenticationException(CancellationToken cancellationToken) : base("Error 401. Not authenticated.", cancellationToken)
    {
    }

    public ConnectionAuthenticationException(System.Exception e, CancellationToken cancellationToken) : base("Error 401. Not authenticated.", e, cancellationToken)
    {        
    }
}
