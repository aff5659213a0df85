/*
 * Options panel for a push button: the label is the widget's normal caption, and the highlight
 * mode is copied to the widget. Each setter writes to the widget and saves only when the value
 * changed. Init loads both values from the widget without saving, so it must run before the fields
 * hold real values.
 */
using PDF;
using PDF.Controls.Annotations;
using PDFCommon;

namespace PDFEditorApp.ViewModels
{
    public class WidgetOptionsPushButtonViewModel : WidgetOptionsBase
    {
        private string label;
        private AnnotationHighlightMode highlightMode;

        public WidgetOptionsPushButtonViewModel(WidgetEditView widgetEditView)
            : base(widgetEditView)
        {
        }

        public string Label
        {
            get { return label; }
            set
            {
                if (SetProperty(ref label, value))
                {
                    widgetEditView.NormalCaption = value;
                    SaveChanges();
                }
            }
        }

        public AnnotationHighlightMode HighlightMode
        {
            get { return highlightMode; }
            set
            {
                if (SetProperty(ref highlightMode, value))
                {
                    widgetEditView.HighlightMode = value;
                    SaveChanges();
                }
            }
        }

        public override void Init()
        {
            label = this.widgetEditView.NormalCaption;
            highlightMode = this.widgetEditView.HighlightMode;
        }
    }
}
