/*
 * Holds the settings a mail editor view is given: message id, account and its guid, compose type,
 * whether content may be edited, premium and right-to-left flags, and a highlight pattern.
 */
using GalreRex.Mail.Core.Enums;
using GalreRex.Organizer.Storage.Entities;

namespace GalreRex.Mail.Cef
{
    public class MailContext : IMailContext
    {
        public bool CanEditContent { get; set; }

        public int MessageId { get; set; }

        public bool IsPremium { get; set; }

        public string AccountGuid { get; set; }

        public Account Account { get; set; }

        public MailComposeType MailComposeType { get; set; }

        public bool IsRightToLeft { get; set; }

        public string HighlightRegex { get; set; }
    }
}
