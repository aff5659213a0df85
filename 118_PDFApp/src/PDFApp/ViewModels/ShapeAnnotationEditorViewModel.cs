/*
 * Edits shape annotations, adding a fill color to the markup editor behaviour and remembering it
 * per editor type as the default for new annotations. Circle annotations use the Ellipse editor
 * type and all others Shape, so the two keep separate defaults. ResetProperties loads stroke
 * color, fill and border width from those defaults, and StoreDefaultProperties saves the fill.
 */
namespace PDFApp.ViewModels
{
    using PDF;
    using PDF.Controls.Annotations;
    using System.Windows.Media;    

    internal class ShapeAnnotationEditorViewModel : MarkupEditorViewModel
    {
        #region Constructor

        /// <summary>
        /// Static so it can pick the editor type inside the base constructor call.
        /// </summary>
        private static AnnotationEditorType GetEditorType(ShapeAnnotationView editor)
        {
            if (editor.AnnotationType == typeof(CircleAnnotation))
            {
                return AnnotationEditorType.Ellipse;
            }

            return AnnotationEditorType.Shape;
        }

        public ShapeAnnotationEditorViewModel(ShapeAnnotationView editor)
            : base(GetEditorType(editor), editor)
        {            
        }
        
        protected ShapeAnnotationEditorViewModel(AnnotationEditorType type, ShapeAnnotationView editor) : base(type, editor)
        {
        }

        #endregion

        #region Public

        private ShapeAnnotationView ShapeEditor
        {
            get { return (ShapeAnnotationView)Editor; }
        }

        public static readonly string InteriorColorPropertyName = "InteriorColor";
        public Color InteriorColor
        {
            get
            {
                // An annotation with no fill reads as Transparent.
                return ShapeEditor.InteriorColor != null
                           ? ShapeEditor.InteriorColor.Value
                           : Colors.Transparent;
            }
            set
            {
                // Any fully transparent color, whatever its RGB values, is stored as no fill
                // (null); each assignment is also saved as the default for this editor type.
                if (value.A == 0)
                {
                    ShapeEditor.InteriorColor = null;
                }
                else
                {
                    ShapeEditor.InteriorColor = value;
                }
                AnnotationEditorViewModel.SetDefaultProperty(EditorType, InteriorColorPropertyName, ShapeEditor.InteriorColor);
                OnPropertyChanged(InteriorColorPropertyName);
            }
        }

        public override void ResetProperties()
        {
            base.ResetProperties();
            // Stroke color falls back to red, fill to Transparent and border width to 1 when no
            // default is stored.
            Color = GetDefaultColor(Colors.Red);
            Color? color = AnnotationEditorViewModel.GetDefultPropery<Color?>(EditorType,
                    InteriorColorPropertyName, null);
            if (color != null)
            {
                // Assigning through the setter also writes the value back as the stored default.
                InteriorColor = color.Value;
            }
            else
            {
                InteriorColor = Colors.Transparent;
            }
            BorderWidth = AnnotationEditorViewModel.GetDefultPropery<double>(EditorType,
                AnnotationEditorViewModel.BorderWidthPropertyName, 1);
        }

        public override void StoreDefaultProperties()
        {
            base.StoreDefaultProperties();
            AnnotationEditorViewModel.StoreDefaultProperty(EditorType, InteriorColorPropertyName, InteriorColor);
        }

        #endregion
    }
}
