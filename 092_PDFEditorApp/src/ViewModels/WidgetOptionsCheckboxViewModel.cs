/*
 * Options panel for a checkbox; all of its behaviour comes from WidgetOptionsCheckableButtonsBase.
 */
using PDF.Controls.Annotations;

namespace PDFEditorApp.ViewModels
{
    public class WidgetOptionsCheckboxViewModel : WidgetOptionsCheckableButtonsBase
    {
        public WidgetOptionsCheckboxViewModel(WidgetEditView widgetEditView)
            : base(widgetEditView)
        {
        }
    }
}
