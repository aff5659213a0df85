/*
 * Carries one MessageFilter value, set only by its constructor, as a message object.
 */
using GalreRex.Mail.Wpf.Enums;

namespace GalreRex.Mail.Wpf.Messages
{
    public class MailFilterMessage
    {
        public MailFilterMessage(MessageFilter filterType)
        {
            Filter = filterType;
        }

        public MessageFilter Filter { get; private set; }
    }
}
