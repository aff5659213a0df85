/*
 * Message event that adds nothing to MailMessagesAction; its type alone marks a creation.
 */
namespace OfficeSuite.Mail.Core.Messages
{
    public class MailMessagesCreated : MailMessagesAction
    {
    }
}
