/*
 * Exception type with the usual three constructors, each forwarding its message and inner
 * exception to the base Exception.
 */
using System;
namespace OfficeSuite.Organizer.Core.Exceptions;

public class UnsupportedServerOperationException : Exception
{
    public UnsupportedServerOperationException()
    {
    }

    public UnsupportedServerOperationException(string? message) : base(message)
    {
    }

    public UnsupportedServerOperationException(string? message, Exception? innerException) : base(message, innerException)
    {
    }
}
