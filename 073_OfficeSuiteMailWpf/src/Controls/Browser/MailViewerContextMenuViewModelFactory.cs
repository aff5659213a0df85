/*
 * Builds the mail viewer's context-menu view model. The owner must be a MailViewer whose Context
 * is a MailViewerContext, or ArgumentException is thrown. Unlike the editor factories, it reads
 * that context and copies Message.Id into the MessageId of a MailViewerContextMenuViewModel. The
 * layout is Default, the browser type is Viewer, and the menu parameters are passed through.
 */
namespace OfficeSuite.Mail.Wpf.Controls.Browser
{
    using OfficeSuite.Mail.Cef;
    using OfficeSuite.Mail.MailViewer;
    using OfficeSuite.Organizer.Wpf.Controls.Browser;
    using System;
    using System.Windows;

    public class MailViewerContextMenuViewModelFactory : IBrowserContextMenuViewModelFactory
    {
        public BrowserContextMenuViewModel CreateViewModel(FrameworkElement owner, ContextMenuParams contextMenuParams)
        {
            if (!(owner is MailViewer mailViewer))
            {
                throw new ArgumentException("Parameter owner was expected to be of type MailViewer");
            }

            if (!(mailViewer.Context is MailViewerContext context))
            {
                throw new ArgumentException("Property Context was expected to be of type MailViewerContext");
            }

            var result = new MailViewerContextMenuViewModel
            {
                BrowserLayoutType = BrowserLayoutType.Default,
                BrowserType = BrowserType.Viewer,
                MessageId = context.Message.Id,
                Params = contextMenuParams
            };
            
            return result;
        }
    }
}
