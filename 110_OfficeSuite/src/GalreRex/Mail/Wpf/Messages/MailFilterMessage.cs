/*
 * Carries one MessageFilter value, set in the constructor and only readable from outside.
 */
using GalreRex.Mail.Wpf.Enums;

namespace GalreRex.Mail.Wpf.Messages
{
    public class MailFilterMessage
    {
        public MailFilterMessage(MessageFilter filterType)
        {
            this.Filter = filterType;
        }

        public MessageFilter Filter { get; private set; }
    }
}
