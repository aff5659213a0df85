/*
 * Abstract base for connection failures; both constructors store the supplied cancellation token,
 * and one also chains an inner exception.
 */
using System;
using System.Threading;

namespace OfficeSuite.Protocols.Http.Exceptions;

public abstract class ConnectionInterruptedException : Exception
{
    /// <summary>
    /// Set once at construction and read-only afterwards.
    /// </summary>
    public CancellationToken CancellationToken { get; }

    protected ConnectionInterruptedException(string message, CancellationToken cancellationToken) : base(message)
    {
        CancellationToken = cancellationToken;
    }

    protected ConnectionInterruptedException(string message, Exception innerException, CancellationToken cancellationToken) : base(message, innerException)
    {
        CancellationToken = cancellationToken;
    }
}
