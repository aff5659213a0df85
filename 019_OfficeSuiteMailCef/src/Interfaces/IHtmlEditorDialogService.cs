/*
 * Editor dialog service that adds edit-link and insert-link dialogs. Each returns text and
 * address, and reports through isTextEdited whether the text was changed.
 */
using System.Windows;

namespace OfficeSuite.Mail.Cef.Interfaces
{
    public interface IHtmlEditorDialogService : IHtmlViewerDialogService
    {
        (string text, string address) ShowEditLinkDialog(Window owner, string text, string address, bool canChangeText, out bool isTextEdited);

        (string text, string address) ShowInsertLinkDialog(Window owner, string text, string address, bool canChangeText, out bool isTextEdited);
    }
}
