namespace GalreRex.Mail.Core.Messages
{
    using GalreRex.Mail.Core.Messages;
    using GalreRex.Mail.Storage.Entities;

    /// <summary>
    ///     Unread messages created during major changes.
    /// </summary>
    public class UnreadMessagesCreated : MailMessagesAction
    {
    }
}
