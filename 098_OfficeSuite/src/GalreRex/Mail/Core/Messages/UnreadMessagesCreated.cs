namespace OfficeSuite.Mail.Core.Messages
{
    using OfficeSuite.Mail.Core.Messages;
    using OfficeSuite.Mail.Storage.Entities;

    /// <summary>
    ///     Unread messages created during major changes.
    /// </summary>
    public class UnreadMessagesCreated : MailMessagesAction
    {
    }
}
