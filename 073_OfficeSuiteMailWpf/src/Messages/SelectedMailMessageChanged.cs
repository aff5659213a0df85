/*
 * Data carrier for a selection change: a mail account plus an optional message id.
 */
using OfficeSuite.Mail.Core;

namespace OfficeSuite.Mail.Wpf.Messages
{
    public class SelectedMailMessageChanged
    {
        public IMailAccount MailAccount { get; set; }

        public int? MessageId { get; set; }
    }
}
