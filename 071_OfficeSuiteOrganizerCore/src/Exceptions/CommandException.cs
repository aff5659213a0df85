/*
 * Exception that wraps an inner exception; the one-argument constructor supplies an empty message.
 */
using System;
namespace OfficeSuite.Organizer.Core.Exceptions;

public class CommandException : Exception
{
    public CommandException(Exception innerException)
        : this(string.Empty, innerException)
    {
    }

    public CommandException(string message, Exception? innerException)
        : base(message, innerException)
    {
    }
}
