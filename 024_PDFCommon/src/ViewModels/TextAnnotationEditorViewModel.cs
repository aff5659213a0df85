/*
 * Editor view model for simple note annotations: it uses "Comment" as the default icon and, on
 * reset, passes a fixed color to GetDefaultColor after the base reset. The editor is cast with as,
 * so a non-NamedAnnotationView becomes null.
 */
using System.Windows.Media;

using PDF.Controls.Annotations;
using PDF;

namespace PDFCommon.ViewModels
{
    /// Simple text annotation editor view model
    internal class TextAnnotationEditorViewModel : NamedAnnotationEditorViewModel
    {
        public TextAnnotationEditorViewModel(MarkupAnnotationView editor, Document document)
            : base(AnnotationEditorType.Note, editor as NamedAnnotationView, document)
        {
            defaultIconName = "Comment";
        }

        public override void ResetProperties()
        {
            base.ResetProperties();
            Color = GetDefaultColor((Color)ColorConverter.ConvertFromString("#FFEB3B"));
        }
    }
}
