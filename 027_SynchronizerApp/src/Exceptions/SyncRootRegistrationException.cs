/*
 * Exception that pairs its message, and optionally an inner exception, with a RegistrationError
 * value exposed read-only as Reason so callers can branch on the cause.
 */
using System;

namespace SynchronizerApp.Exceptions;

public class SyncRootRegistrationException : Exception
{
    public SyncRootRegistrationException(RegistrationError reason, string message) : base(message)
    {
        this.Reason = reason;
    }

    public SyncRootRegistrationException(RegistrationError reason, string message, Exception ex) : base(message, ex)
    {
        this.Reason = reason;
    }

    public RegistrationError Reason { get; }
}
