/*
 * Inserts a link through the editor's dialog service and is enabled only while no link is
 * selected. ExecuteInternal first asks the editor whether the link text may be changed. It then
 * prefills the dialog with the selected text and with the URL of a single selected link, if there
 * is one. It calls ExecuteInsertLink only when the dialog returns both text and an address.
 * Execute starts this without awaiting it and passes the task to Forget with the logger.
 */
using OfficeSuite.Framework;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace OfficeSuite.Mail.Cef.Commands
{
    public class InsertLinkCommand : CommandBase
    {
        private readonly ILogger logger;
        private readonly HtmlEditor htmlEditor;

        public InsertLinkCommand(ILogger logger, HtmlEditor htmlEditor)
            : base(htmlEditor)
        {
            this.logger = logger;
            this.htmlEditor = htmlEditor;
        }

        public override bool CanExecute(object parameter)
        {
            bool isSelected = htmlEditor.SelectedLinksCount < 1;
            return isSelected;
        }

        public async Task ExecuteInternal(object parameter)
        {
            if (htmlEditor?.HtmlEditorDialogService != null)
            {
                bool canChangeText = false;
                // A null answer keeps canChangeText false, so the selection is not read and null
                // is passed as the link text.
                var result = await htmlEditor.CanChangeTextOnLinkInsertAsync();
                if (result != null)
                {
                    canChangeText = result.CanChangeText;
                }

                string selectionText = null;
                // The selection is read only when it may become the link text; otherwise the
                // dialog receives null.
                if (canChangeText)
                {
                    selectionText = htmlEditor.GetSelection();
                }

                string url = string.Empty;
                var links = new List<HtmlLinkProperties>(await htmlEditor.GetSelectedLinksAsync());
                if (links.Count == 1)
                {
                    url = links.First().HRef;
                }

                (string text, string hRef) = htmlEditor.HtmlEditorDialogService.ShowInsertLinkDialog(
                    Window.GetWindow(htmlEditor),
                    selectionText,
                    url,
                    canChangeText,
                    out var _);

                // Both values must be non-empty even when canChangeText is false. In that case the
                // returned text is dropped and null is passed to the editor.
                if (!string.IsNullOrEmpty(text) && !string.IsNullOrEmpty(hRef))
                {
                    htmlEditor.ExecuteInsertLink(canChangeText ? text : null, hRef, canChangeText);
                }
            }
        }

        public override void Execute(object parameter)
        {
            ExecuteInternal(parameter).Forget(logger);
        }
    }
}
