/*
 * Base for markup annotation editors: it exposes lock, opacity, title and subject by reading and
 * writing the MarkupAnnotationView directly, and relays the view's read-only changes as an
 * IsReadOnly property change. Opacity is saved as the per-type default on every real change, and
 * reset and store round-trip it through the default-property store.
 */
using PDF.Controls.Annotations;

namespace PDFCommon.ViewModels
{
    public class MarkupEditorViewModel : AnnotationEditorViewModel
    {
        public static readonly string OpacityPropertyName = nameof(Opacity);
        public static readonly string LineStylePropertyName = "LineStyle";

        public MarkupEditorViewModel(AnnotationEditorType type, MarkupAnnotationView view) : base(type, view)
        {
            view.IsReadOnlyChanged += View_IsReadOnlyChanged;
        }

        public MarkupAnnotationView MarkupEditor => Editor as MarkupAnnotationView;

        public bool IsLocked
        {
            get => MarkupEditor.IsLocked;
            set
            {
                MarkupEditor.IsLocked = value;
                OnPropertyChanged(nameof(IsLocked));
            }
        }

        public bool IsReadOnly => MarkupEditor.IsReadOnly;

        public byte Opacity
        {
            get => MarkupEditor.AnnotationOpacity;
            set
            {
                // Equal values return early, so rebinding the same opacity neither rewrites the
                // stored default nor raises a change.
                if (MarkupEditor.AnnotationOpacity == value)
                {
                    return;
                }
                MarkupEditor.AnnotationOpacity = value;
                SetDefaultProperty(EditorType, OpacityPropertyName, MarkupEditor.AnnotationOpacity);
                OnPropertyChanged(OpacityPropertyName);
            }
        }

        public string Date => MarkupEditor.Date;

        public string Title
        {
            get => MarkupEditor.Title;
            set
            {
                // Only a real change is written to the view and announced.
                if (!MarkupEditor.Title.Equals(value))
                {
                    MarkupEditor.Title = value;
                    OnPropertyChanged(nameof(Title));
                }
            }
        }

        public string Subject
        {
            get => MarkupEditor.Subject;
            set
            {
                if (!MarkupEditor.Subject.Equals(value))
                {
                    MarkupEditor.Subject = value;
                    OnPropertyChanged(nameof(Subject));
                }
            }
        }

        public override void ResetProperties()
        {
            base.ResetProperties();
            // Falls back to 255, the largest byte value, when no default was stored.
            Opacity = GetDefultPropery(EditorType, OpacityPropertyName, (byte)255);
        }

        public override void StoreDefaultProperties()
        {
            base.StoreDefaultProperties();
            StoreDefaultProperty(EditorType, OpacityPropertyName, Opacity);
        }

        private void View_IsReadOnlyChanged(object sender, System.EventArgs e)
        {
            // The view owns the flag; this only tells bindings to read it again.
            OnPropertyChanged(nameof(IsReadOnly));
        }
    }
}
