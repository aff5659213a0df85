/*
 * Whether to send email: never, to everyone, or only to altered attendees.
 */
namespace OfficeSuite.Calendar.Core.Sync.Services.Options
{
    public enum SendEmailOptions : int
    {
        DontSend,
        SendEmail,
        SendEmailToAlteredAttendeesOnly
    }
}
