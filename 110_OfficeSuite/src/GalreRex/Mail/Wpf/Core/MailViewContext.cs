/*
 * Groups a source account, a mail message view model and search options in one settable object.
 */
using GalreRex.Mail.Core;
using GalreRex.Mail.Wpf.ViewModels;
using GalreRex.Organizer.Storage.Entities;

namespace GalreRex.Mail.Wpf.Core
{
    public class MailViewContext
    {
        public Account SourceAccount { get; set; }

        public MailMessageViewModel MailMessage { get; set; }

        public SearchOptions SearchOptions { get; set; }
    }
}
