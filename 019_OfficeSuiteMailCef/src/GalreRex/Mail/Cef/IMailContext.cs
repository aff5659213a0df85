/*
 * Exposes one message's id with its account and account guid, compose type, editability, premium
 * and right-to-left flags and a highlight pattern, all as read-write properties, so any holder can
 * change any of them.
 */
using GalreRex.Mail.Common.Core.Engines;
using GalreRex.Mail.Core.Enums;
using GalreRex.Mail.Core.Types;
using GalreRex.Mail.Cef.Interfaces;
using GalreRex.Organizer.Storage.Entities;
using GalreRex.Organizer.Storage.Messages;

namespace GalreRex.Mail.Cef
{
    public interface IMailContext
    {
        bool CanEditContent { get; set; }
        int MessageId { get; set; }
        bool IsPremium { get; set; }
        string AccountGuid { get; set; }
        Account Account { get; set; }
        MailComposeType MailComposeType { get; set; }
        bool IsRightToLeft { get; set; }
        string HighlightRegex { get; set; }
    }
}
