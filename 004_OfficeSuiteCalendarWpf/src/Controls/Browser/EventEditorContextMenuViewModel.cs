/*
 * Builds the context-menu view model for the event editor's embedded browser. The factory accepts
 * only an EventEditor whose Context is an EventEditorContext and throws ArgumentException
 * otherwise; the menu it returns uses the HTML layout and is editable exactly when the context
 * allows content editing.
 */
using OfficeSuite.Calendar.HtmlEditor;
using OfficeSuite.Calendar.HtmlEditor.Data;
using OfficeSuite.Mail.Cef;
using OfficeSuite.Organizer.Wpf.Controls;
using OfficeSuite.Organizer.Wpf.Controls.Browser;
using System;
using System.Windows;

namespace OfficeSuite.Calendar.Wpf.Controls.Browser
{
    class EventEditorContextMenuViewModel : BrowserContextMenuViewModel
    {
        /// <summary>
        /// The factory below sets this to 0.
        /// </summary>
        public long MessageId { get; set; }
    }

    public class EventEditorContextMenuViewModelFactory : IBrowserContextMenuViewModelFactory
    {
        public BrowserContextMenuViewModel CreateViewModel(FrameworkElement owner, ContextMenuParams contextMenuParams)
        {
            if (owner is EventEditor eventEditor)
            {
                if (eventEditor.Context is EventEditorContext eventEditorContext)
                {
                    EventEditorContextMenuViewModel viewModel = new EventEditorContextMenuViewModel
                    {
                        Params = contextMenuParams,
                        BrowserType = eventEditorContext.CanEditContent ? BrowserType.Editable : BrowserType.NoneEditable,
                        BrowserLayoutType = BrowserLayoutType.Html,
                        MessageId = 0
                    };

                    return viewModel;
                }
                else
                {
                    throw new ArgumentException("Property Context was expected to be of type MailEditorContext");
                }
            }
            else
            {
                throw new ArgumentException("Parameter owner was expected to be of type MailEditor");
            }
        }
    }
}
