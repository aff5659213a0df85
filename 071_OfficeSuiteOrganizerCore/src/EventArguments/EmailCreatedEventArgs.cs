/*
 * Carries the email data of a newly created message.
 */
namespace OfficeSuite.Organizer.Core.EventArguments;

public class EmailCreatedEventArgs
{
    public EmailData EmailData { get; set; }
}
