/*
 * Markup editor with a line style picker. It builds an AnnotationLineStylesViewModel for the same
 * editor and seeds it with the current border width. The chosen dash type is written as this
 * editor type's default on every style change, on reset and when StoreDefaultProperties runs.
 */
namespace PDFCommon.ViewModels
{
    using PDF;
    using PDF.Controls.Annotations;
    using System;

    public class LineStyledAnnotationEditorViewModel : MarkupEditorViewModel
    {
        public LineStyledAnnotationEditorViewModel(AnnotationEditorType type, MarkupAnnotationView editor) : base(type, editor)
        {
            LineStylesViewModel = new AnnotationLineStylesViewModel(editor);
            LineStylesViewModel.BorderWidth = this.BorderWidth;
            LineStylesViewModel.LineStyleChanged += OnLineStyleChanged;
        }

        public AnnotationLineStylesViewModel LineStylesViewModel { get; }

        public override void ResetProperties()
        {
            base.ResetProperties();

            // After the base reset, the stored dash type is read with the picker's current style
            // as the fallback argument and applied through the picker's own command.
            LineDashType lineStyle = GetDefultPropery(EditorType, MarkupEditorViewModel.LineStylePropertyName, LineStylesViewModel.CurrentLineStyle);
            this.LineStylesViewModel.SetLineStyleCommand.Execute(lineStyle);
        }

        public override void StoreDefaultProperties()
        {
            base.StoreDefaultProperties();
            StoreDefaultProperty(EditorType, MarkupEditorViewModel.LineStylePropertyName, LineStylesViewModel.CurrentLineStyle);
        }

        /// <summary>
        /// Each style change is saved as this editor type's default at once, not only when
        /// StoreDefaultProperties runs.
        /// </summary>
        protected virtual void OnLineStyleChanged(object sender, EventArgs e)
        {
            AnnotationEditorViewModel.SetDefaultProperty(EditorType, MarkupEditorViewModel.LineStylePropertyName, LineStylesViewModel.CurrentLineStyle);
        }
    }
}
