/*
 * Edits shape annotations, giving circle annotations the Ellipse editor type and other shapes the
 * Shape type, and adds a fill color on top of the line-styled base. A transparent fill is held as
 * null on the editor and read back as Transparent. mDefaultColor remembers the last visible stroke
 * color, so changing line style or border width while the stroke is transparent restores that
 * color. Fill and border-width defaults are stored and restored per editor type.
 */
using MiraLor;
using PDF;
using PDF.Controls;
using PDF.Controls.Annotations;
using System;
using System.Windows.Media;

namespace PDFCommon.ViewModels
{
    public class ShapeAnnotationEditorViewModel : LineStyledAnnotationEditorViewModel
    {
        public static readonly string InteriorColorPropertyName = "InteriorColor";
        /// <summary>
        /// The editor type is the key for stored defaults, so circles keep defaults separate from
        /// other shapes.
        /// </summary>
        private static AnnotationEditorType GetEditorType(ShapeAnnotationView editor)
        {
            if (editor.AnnotationType == typeof(CircleAnnotation))
                return AnnotationEditorType.Ellipse;
            else
                return AnnotationEditorType.Shape;
        }

        /// <summary>
        /// Starts as the shared default pen color and is updated by the Color setter.
        /// </summary>
        private Color mDefaultColor = AnnotationEditorViewModel.DefaultPenColor;
        public ShapeAnnotationEditorViewModel(ShapeAnnotationView editor)
            : base(GetEditorType(editor), editor)
        {
        }

        protected ShapeAnnotationEditorViewModel(AnnotationEditorType type, ShapeAnnotationView editor)
            : base(type, editor)
        {
        }

        #region Shortcuts

        private ShapeAnnotationView ShapeEditor => (ShapeAnnotationView)this.Editor;

        #endregion

        #region Propertis

        public Color InteriorColor
        {
            get
            {
                Color? color = this.ShapeEditor.InteriorColor;
                if (color == null)
                    return Colors.Transparent;
                else
                    return (Color)color;
            }
            set
            {
                // Any color with zero alpha, not only Transparent, clears the fill to null.
                if (value.A == 0)
                    this.ShapeEditor.InteriorColor = null;
                else
                    this.ShapeEditor.InteriorColor = value;

                // Each change is saved at once as the default for this editor type, including null
                // when there is no fill.
                AnnotationEditorViewModel.SetDefaultProperty(this.EditorType, InteriorColorPropertyName, this.ShapeEditor.InteriorColor);
                OnPropertyChanged(InteriorColorPropertyName);
            }
        }

        #endregion

        #region Methodes

        public override void ResetProperties()
        {
            // The stroke is restored first, and a visible result becomes the fallback color used
            // later.
            this.Color = GetDefaultColor(this.mDefaultColor);

            if (this.Color != Colors.Transparent)
                this.mDefaultColor = this.Color;

            base.ResetProperties();

            // A missing stored fill is returned as null and shown as Transparent, meaning no fill.
            Color? interiorColor = AnnotationEditorViewModel.GetDefultPropery(this.EditorType, InteriorColorPropertyName, (Color?)null);
            if (interiorColor == null)
                this.InteriorColor = Colors.Transparent;
            else
                this.InteriorColor = (Color)interiorColor;

            // 1 is passed as the fallback border width.
            this.BorderWidth = AnnotationEditorViewModel.GetDefultPropery(this.EditorType, AnnotationEditorViewModel.BorderWidthPropertyName, 1d);
        }

        public override void StoreDefaultProperties()
        {
            base.StoreDefaultProperties();

            AnnotationEditorViewModel.StoreDefaultProperty(this.EditorType, InteriorColorPropertyName, this.InteriorColor);
        }

        #endregion

        #region LineStyledAnnotationEditorViewModel

        protected override void OnLineStyleChanged(object sender, EventArgs e)
        {
            // A line style change on an invisible stroke would show nothing, so the stroke is made
            // visible first with the remembered color.
            if (this.Color == Colors.Transparent)
                this.Color = mDefaultColor;

            base.OnLineStyleChanged(sender, e);
        }

        public override double BorderWidth
        {
            get
            {
                return base.BorderWidth;
            }
            set
            {
                if (this.Color == Colors.Transparent)
                    this.Color = mDefaultColor;

                base.BorderWidth = value;
            }
        }

        public override Color Color
        {
            get
            {
                return base.Color;
            }
            set
            {
                // Setting Transparent keeps the current visible color as the fallback. For
                // example, red followed by Transparent leaves mDefaultColor red, so a later
                // border-width change brings red back.
                if (value != Colors.Transparent)
                    mDefaultColor = value;
                else if (this.Color != Colors.Transparent)
                    mDefaultColor = this.Color;

                base.Color = value;
            }
        }
        #endregion
    }
}
