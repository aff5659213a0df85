using OfficeSuite.Organizer.Common.Data;

namespace OfficeSuite.Organizer.Wpf.Translation
{
    /// <summary>
    /// A stage of a message's translation, published to every view that shows the message; Sender is the view that
    /// raised it.
    /// </summary>
    public class MailMessageTranslationEventArgs
    {
        public MailMessageTranslationEventArgs(object sender, AccountItem messageAccountItem, MailMessageTranslationEventStatus status)
        {
            Sender = sender;
            MessageAccountItem = messageAccountItem;
            Status = status;
        }

        public object Sender { get; }

        public AccountItem MessageAccountItem { get; }

        public MailMessageTranslationEventStatus Status { get; }
    }
}
