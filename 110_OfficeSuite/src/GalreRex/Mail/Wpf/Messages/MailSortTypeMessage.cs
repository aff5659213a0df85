/*
 * Carries one MessageSort value, set in the constructor and only readable from outside.
 */
using GalreRex.Mail.Wpf.Enums;

namespace GalreRex.Mail.Wpf.Messages
{
    public class MailSortTypeMessage
    {
        public MailSortTypeMessage(MessageSort sortType)
        {
            this.SortType = sortType;
        }

        public MessageSort SortType { get; private set; }
    }
}
