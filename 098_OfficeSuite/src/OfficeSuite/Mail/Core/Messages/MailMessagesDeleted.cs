/*
 * Message event that adds nothing to MailMessagesAction; its type alone marks a deletion.
 */
namespace OfficeSuite.Mail.Core.Messages
{
    public class MailMessagesDeleted : MailMessagesAction
    {
    }
}
