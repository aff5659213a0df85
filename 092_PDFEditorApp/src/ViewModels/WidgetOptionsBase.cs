/*
 * Base class for option panels that edit one form widget through a WidgetEditView. SaveChanges
 * applies the view's edits and then pushes a new state onto the active document.
 */
using PDF.Controls.Annotations;
using PDFCommon;
using Prism.Mvvm;

namespace PDFEditorApp.ViewModels
{
    public abstract class WidgetOptionsBase : BindableBase
    {
        protected WidgetEditView widgetEditView;

        public abstract void Init();

        public WidgetOptionsBase(WidgetEditView widgetEditView)
        {
            this.widgetEditView = widgetEditView;
        }

        protected void SaveChanges()
        {
            widgetEditView.SaveChanges();
            PDFApplication.ActivePdfDocumentViewModel.Document.Document.PushState();
        }
    }
}
