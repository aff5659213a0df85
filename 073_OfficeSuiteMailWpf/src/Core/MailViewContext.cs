/*
 * Carries what OpenMailViewerWindowAction passes to the viewer service: the source account, the
 * message view model, highlights and the ExecuteDelayedSetAsSeen flag.
 */
using OfficeSuite.Mail.Wpf.ViewModels;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Wpf.ViewModels;
using ISupportHighlights = OfficeSuite.Organizer.Wpf.ViewModels.ISupportHighlights;

namespace OfficeSuite.Mail.Wpf.Core
{
    public class MailViewContext
    {
        public Account SourceAccount { get; set; }

        public MailMessageViewModel MailMessage { get; set; }

        public bool ExecuteDelayedSetAsSeen { get; set; }

        public ISupportHighlights Highlights { get; set; }
    }
}
