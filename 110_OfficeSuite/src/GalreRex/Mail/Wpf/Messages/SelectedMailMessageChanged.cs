/*
 * Pairs an IMailAccount with a nullable message id, both freely settable.
 */
using GalreRex.Mail.Core;

namespace GalreRex.Mail.Wpf.Messages
{
    public class SelectedMailMessageChanged
    {
        public IMailAccount MailAccount { get; set; }

        public int? MessageId { get; set; }
    }
}
