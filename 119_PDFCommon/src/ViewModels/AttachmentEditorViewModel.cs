/*
 * Editor for attachment annotations. It passes the markup view to the named-annotation base (cast
 * with as, so null if it is not a NamedAnnotationView) and uses PushPin as the default icon. On
 * reset it reapplies the remembered color, falling back to #F44336, the same value as
 * DefaultPenColor.
 */
using PDF.Controls.Annotations;

namespace PDFCommon.ViewModels
{
    class AttachmentEditorViewModel : NamedAnnotationEditorViewModel
    {
        public AttachmentEditorViewModel(MarkupAnnotationView editor, PDF.Document document) :
            base(AnnotationEditorType.Attachment, editor as NamedAnnotationView, document)
        {
            this.defaultIconName = "PushPin";
        }

        public override void ResetProperties()
        {
            base.ResetProperties();
            this.Color = this.GetDefaultColor((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#F44336"));
        }
    }
}
