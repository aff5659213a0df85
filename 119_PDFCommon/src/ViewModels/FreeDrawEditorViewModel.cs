using PDF.Controls.Annotations;

namespace PDFCommon.ViewModels
{
    /// <summary>
    /// Editor of an ink (free-draw) annotation: the markup editor under the FreeDraw type, so its
    /// colour, opacity and line thickness are stored as the free-draw defaults.
    /// </summary>
    public class FreeDrawEditorViewModel : MarkupEditorViewModel
    {
        public FreeDrawEditorViewModel(MarkupAnnotationView view) : base(AnnotationEditorType.FreeDraw, view)
        {
        }
    }
}
