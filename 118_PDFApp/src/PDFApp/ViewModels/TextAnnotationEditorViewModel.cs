/*
 * Editor view model for note annotations; a reset restores the base defaults and then sets Color
 * from GetDefaultColor, with yellow as its argument.
 */
using PDF;
using PDF.Controls.Annotations;
using PDF.Controls.Actions;
using System.Windows.Media;
using System.Windows;
using PDF.Controls;
using System.Windows.Threading;

namespace PDFApp.ViewModels
{
    class TextAnnotationEditorViewModel : MarkupEditorViewModel
    {
        public TextAnnotationEditorViewModel(MarkupAnnotationView editor)
            : base(AnnotationEditorType.Note, editor)
        {
        }

        public override void ResetProperties()
        {
            base.ResetProperties();
            Color = GetDefaultColor(Colors.Yellow);
        }
    }
}
