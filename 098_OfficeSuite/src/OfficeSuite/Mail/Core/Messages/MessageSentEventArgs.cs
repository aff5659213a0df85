/*
 * Event data carrying the id of one sent message.
 */
namespace OfficeSuite.Mail.Core.Messages;

public class MessageSentEventArgs : EventArgs
{
    public MessageSentEventArgs(ulong messageId)
    {
        MessageId = messageId;
    }

    public ulong MessageId { get; }
}
