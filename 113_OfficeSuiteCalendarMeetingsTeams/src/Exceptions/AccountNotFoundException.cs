/*
 * Signals that an account could not be found, optionally with a message and a wrapped cause.
 */
namespace OfficeSuite.Calendar.Meetings.Teams.Exceptions;

public class AccountNotFoundException : Exception
{
    public AccountNotFoundException()
    {
    }

    public AccountNotFoundException(string message) : base(message)
    {
    }

    public AccountNotFoundException(string message, Exception innerException) : base(message, innerException)
    {
    }
}
