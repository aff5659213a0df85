/*
 * Payloads for opening the compose window. One names an existing message by id and account with a
 * compose type. The other carries a prepared message data context. Both record the source account.
 */
using OfficeSuite.Mail.Core;
using OfficeSuite.Mail.Core.Enums;
using OfficeSuite.Organizer.Common.Data;

namespace OfficeSuite.Mail.Wpf.Core
{
    public class ComposeFollowUpMailNotification : OpenComposeEmailWindowNotification
    {
        public MailComposeType MailComposeType { get; set; }

        public ulong MessageId { get; set; }

        public Account Account { get; set; }

        public Account SourceAccount { get; set; }
    }

    public class ComposeNewMailNotification : OpenComposeEmailWindowNotification
    {
        public MailMessageDataContext MailMessageDataContext { get; set; }

        public Account SourceAccount { get; set; }
    }
}
