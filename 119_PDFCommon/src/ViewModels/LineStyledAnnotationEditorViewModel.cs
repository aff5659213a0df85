/*
 * Markup editor that owns a line-style picker. The picker starts with the editor's border width,
 * and each style change is saved at once as the default for this editor type. Reset applies the
 * stored style through the picker's own command.
 */
using System;
using PDF.Controls.Annotations;

namespace PDFCommon.ViewModels
{
    public class LineStyledAnnotationEditorViewModel : MarkupEditorViewModel
    {
        public AnnotationLineStylesViewModel LineStylesViewModel { get; }

        public LineStyledAnnotationEditorViewModel(AnnotationEditorType type, MarkupAnnotationView editor)
            : base(type, editor)
        {
            LineStylesViewModel = new AnnotationLineStylesViewModel(editor) { BorderWidth = BorderWidth };
            LineStylesViewModel.LineStyleChanged += OnLineStyleChanged;
        }

        public override void ResetProperties()
        {
            base.ResetProperties();
            LineDashType lineStyle = GetDefultPropery(EditorType, LineStylePropertyName, LineStylesViewModel.CurrentLineStyle);
            // Going through the command updates the picker and the editor the same way a user's
            // choice does.
            LineStylesViewModel.SetLineStyleCommand.Execute(lineStyle);
        }

        public override void StoreDefaultProperties()
        {
            base.StoreDefaultProperties();
            StoreDefaultProperty(EditorType, LineStylePropertyName, LineStylesViewModel.CurrentLineStyle);
        }

        protected virtual void OnLineStyleChanged(object sender, EventArgs e)
        {
            SetDefaultProperty(EditorType, LineStylePropertyName, LineStylesViewModel.CurrentLineStyle);
        }
    }
}
