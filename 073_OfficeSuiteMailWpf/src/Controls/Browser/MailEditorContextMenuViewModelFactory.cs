/*
 * Builds the context-menu view model for the mail editor's browser control. The owner must be a
 * MailEditor (named through the MailEditorCef alias) whose Context is a MailEditorContext, or
 * ArgumentException is thrown; the context is only type-checked, never read. The result uses the
 * Default layout, the Editor browser type and the given menu parameters.
 */
using MailEditorCef = OfficeSuite.Mail.MailEditor.MailEditor;
using System;
using System.Windows;
using OfficeSuite.Mail.Cef;
using OfficeSuite.Organizer.Wpf.Controls.Browser;
using OfficeSuite.Mail.MailEditor;

namespace OfficeSuite.Mail.Wpf.Controls.Browser
{
    public class MailEditorContextMenuViewModelFactory : IBrowserContextMenuViewModelFactory
    {
        public BrowserContextMenuViewModel CreateViewModel(FrameworkElement owner, ContextMenuParams contextMenuParams)
        {
            if (!(owner is MailEditorCef mailEditorControl))
            {
                throw new ArgumentException("Parameter owner was expected to be of type MailEditor");
            }

            if (!(mailEditorControl.Context is MailEditorContext))
            {
                throw new ArgumentException("Property Context was expected to be of type MailEditorContext");
            }
            
            var result = new BrowserContextMenuViewModel
            {
                BrowserLayoutType = BrowserLayoutType.Default,
                BrowserType = BrowserType.Editor,
                Params = contextMenuParams
            };
            
            return result;
        }
    }
}
