/*
 * Covariant view model over a PDF action, with an edit attempt reporting success.
 */
#nullable enable
using PDF;
using Prism.Commands;

namespace PDFApp.Bookmarks.ViewModels
{
    public interface IActionViewModel<out T>
        where T : Action
    {
        T PdfAction { get; }

        bool TryEdit();
    }
}
