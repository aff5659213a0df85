/*
 * Wraps MailKit folder notifications as subclasses of one base type, so expunge, flag and count
 * changes can be handled together.
 */
using MailKit;

namespace OfficeSuite.Mail.Core.Imap
{
    public abstract class FolderEvent
    {
        
    }

    public class MessageExpungedEvent : FolderEvent
    {
        public MessageEventArgs EventArgs { get; set; }
    }
    
    public class MessageFlagChangedEvent : FolderEvent
    {
        public MessageFlagsChangedEventArgs EventArgs { get; set; }
    }

    /// <summary>
    /// Carries no payload; only the event type signals the change.
    /// </summary>
    public class CountChangedEvent : FolderEvent
    {
        
    }
}
