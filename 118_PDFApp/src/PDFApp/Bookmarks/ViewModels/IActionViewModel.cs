/*
 * Covariant contract for an action row. Because T is declared out, an IActionViewModel<ActionGoTo>
 * can be stored as an IActionViewModel<PDF.Action>.
 */
using Prism.Mvvm;

namespace PDFApp.Bookmarks.ViewModels
{
    public interface IActionViewModel<out T> where T : PDF.Action
    {
        T PdfAction { get; }

        bool TryEdit();
    }
}
