/*
 * Sets up the editor model for note annotations: the view is passed on as a named annotation view,
 * the default icon is "Comment", and a reset applies the default color for the hex value given
 * here.
 */
namespace PDFCommon.ViewModels
{
    using PDF.Controls.Annotations;
    using System.Windows.Media;

    internal class TextAnnotationEditorViewModel : NamedAnnotationEditorViewModel
    {
        public TextAnnotationEditorViewModel(MarkupAnnotationView editor, PDF.Document document)
            : base(AnnotationEditorType.Note, editor as NamedAnnotationView, document)
        {
            defaultIconName = "Comment";
        }


        public override void ResetProperties()
        {
            base.ResetProperties();
            Color = GetDefaultColor((Color)System.Windows.Media.ColorConverter.ConvertFromString("#FFEB3B"));
        }
    }
}
