/*
 * Edits the single selected link through the editor's dialog service. Execute starts
 * ExecuteInternal without awaiting it and hands the task to Forget with the logger.
 * ExecuteInternal reloads the selected links, opens the edit dialog owned by the editor's window
 * and applies the result through ExecuteUpdateLink.
 */
using OfficeSuite.Framework;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace OfficeSuite.Mail.Cef.Commands
{
    public class EditLinkCommand : CommandBase
    {
        private readonly ILogger logger;
        private readonly HtmlEditor htmlEditor;

        public EditLinkCommand(ILogger logger, HtmlEditor htmlEditor)
            : base(htmlEditor)
        {
            this.logger = logger;
            this.htmlEditor = htmlEditor;
        }

        public override bool CanExecute(object parameter)
        {
            bool canExecute = htmlEditor.SelectedLinksCount == 1;
            return canExecute;
        }

        public async Task ExecuteInternal()
        {
            if(htmlEditor?.HtmlEditorDialogService != null)
            {
                var links = new List<HtmlLinkProperties>(await htmlEditor.GetSelectedLinksAsync());
                // The count is checked again because the selection may differ from when CanExecute
                // ran. With any other count, no dialog is shown.
                if (links.Count == 1)
                {
                    // Null text or a null href becomes an empty string before it reaches the
                    // dialog.
                    string text = links.First().Text ?? String.Empty;
                    string href = links.First().HRef ?? String.Empty;

                    (string description, string editedHRef) = htmlEditor.HtmlEditorDialogService.ShowEditLinkDialog(
                        Window.GetWindow(htmlEditor),
                        text,
                        href,
                        links.First().CanChangeText,
                        out var urlChanged);

                    // An empty description or an empty URL leaves the link unchanged. The dialog's
                    // urlChanged flag is passed through to the editor as it is.
                    if (!string.IsNullOrEmpty(description) && !string.IsNullOrEmpty(editedHRef))
                    {
                        htmlEditor.ExecuteUpdateLink(description, editedHRef, urlChanged);
                    }
                }
            }
        }

        public override void Execute(object parameter)
        {
            ExecuteInternal().Forget(logger);
        }
    }
}
