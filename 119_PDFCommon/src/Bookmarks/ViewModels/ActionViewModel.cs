/*
 * Base for bookmark action view models: it holds the wrapped PDF action and leaves TryEdit, whose
 * true result tells the caller the action was changed, to subclasses.
 */
using Prism.Mvvm;

using Action = PDF.Action;

namespace PDFCommon.Bookmarks.ViewModels
{
    public abstract class ActionViewModel<T> : BindableBase, IActionViewModel<T> where T : Action
    {
        public T PdfAction { get; protected set; }

        public abstract bool TryEdit();

        protected ActionViewModel(T action)
        {
            PdfAction = action;
        }

    }
}
