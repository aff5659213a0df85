/*
 * Viewer context-menu model that also carries the shown message's Id.
 */
using OfficeSuite.Mail.MailViewer;
using OfficeSuite.Organizer.Wpf.Controls.Browser;

namespace OfficeSuite.Mail.Wpf.Controls.Browser
{
    internal class MailViewerContextMenuViewModel : BrowserContextMenuViewModel
    {
        public long MessageId { get; set; }
    }
}
