/*
 * Base row view model that holds one PDF action as PdfAction. Subclasses implement TryEdit and may
 * replace the action.
 */
using Prism.Mvvm;

namespace PDFApp.Bookmarks.ViewModels
{
    public abstract class ActionViewModel<T> : BindableBase, IActionViewModel<T> where T : PDF.Action
    {
        protected ActionViewModel(T action)
        {
            PdfAction = action;
        }

        public abstract bool TryEdit();

        public T PdfAction { get; protected set; }
    }
}
