/*
 * Adds an opacity setting shared by markup annotation editors. It is stored on the
 * MarkupAnnotationView as a byte and kept in the default-property store alongside the base
 * settings.
 */
using OfficeSuite.Localization;
using PDF;
using MiraLor;
using PDF.Controls.Annotations;

namespace PDFApp.ViewModels
{
    internal class MarkupEditorViewModel : AnnotationEditorViewModel
    {
        public static readonly string OpacityPropertyName = "Opacity";
        public MarkupEditorViewModel(AnnotationEditorType type, MarkupAnnotationView view)
            : base(type, view)
        { 
        }

        private MarkupAnnotationView MarkupEditor
        {
            get
            {
                return Editor as MarkupAnnotationView;
            }
        }

        public byte Opacity
        {
            get
            {
                return MarkupEditor.AnnotationOpacity;
            }
            set
            {
                // An unchanged value returns early, so no default is written and no notification
                // is raised.
                if (MarkupEditor.AnnotationOpacity == value)
                {
                    return;
                }

                MarkupEditor.AnnotationOpacity = value;
                SetDefaultProperty(EditorType, OpacityPropertyName, MarkupEditor.AnnotationOpacity);
                OnPropertyChanged(OpacityPropertyName);
            }
        }

        public override void ResetProperties()
        {
            base.ResetProperties();
            // Falls back to 255, the byte maximum, when no opacity has been stored for this editor
            // type.
            Opacity = GetDefultPropery(EditorType, OpacityPropertyName, (byte)255);
        }

        public override void StoreDefaultProperties()
        {
            base.StoreDefaultProperties();
            StoreDefaultProperty(EditorType, OpacityPropertyName, Opacity);
        }
    }
            
}
