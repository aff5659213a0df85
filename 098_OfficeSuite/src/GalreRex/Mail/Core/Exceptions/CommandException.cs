/*
 * Exception that wraps a failure raised while running a command; the one-argument form has an
 * empty message and keeps only the inner exception.
 */
namespace OfficeSuite.Mail.Core.Exceptions
{
    using System;

    public class CommandException : Exception
    {
        public CommandException(Exception innerException) : base(string.Empty, innerException)
        {
        }

        public CommandException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
