/*
 * Contract for an editable PDF action wrapper; the out parameter makes it covariant.
 */
using PDF;

using Action = PDF.Action;

namespace PDFCommon.Bookmarks.ViewModels
{
    public interface IActionViewModel<out T> where T : Action
    {
        T PdfAction { get; }

        bool TryEdit();
    }
}
