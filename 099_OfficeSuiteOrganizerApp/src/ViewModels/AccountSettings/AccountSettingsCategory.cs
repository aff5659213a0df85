/*
 * Identifies account settings sections: general, IMAP/POP3/SMTP connection, Exchange and Graph;
 * None is zero.
 */
namespace OfficeSuite.Organizer.App.ViewModels.AccountSettings
{
    public enum AccountSettingsCategory
    {
        None,
        General,
        ImapPop3SmtpConnection,
        Exchange,
        Graph
    }
}
