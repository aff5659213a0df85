/*
 * Sets up the editor model for sound annotations: the view is passed on as a named annotation
 * view, the default icon is "Speaker", and a reset applies the blue default color.
 */
namespace PDFCommon.ViewModels
{
    using PDF.Controls.Annotations;
    using System.Windows.Media;

    internal class SoundEditorViewModel : NamedAnnotationEditorViewModel
    {
        public SoundEditorViewModel(MarkupAnnotationView view, PDF.Document document)
            : base(AnnotationEditorType.Sound, view as NamedAnnotationView, document)
        {
            defaultIconName = "Speaker";
        }

        public override void ResetProperties()
        {
            base.ResetProperties();

            Color = GetDefaultColor(Colors.Blue);
        }
    }
}
