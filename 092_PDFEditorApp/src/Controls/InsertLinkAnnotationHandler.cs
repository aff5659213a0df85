/*
 * Insert handler for link annotations. It supplies the localized tooltip and the brush for the
 * selection area the user drags. When the base handler asks for a view, it inserts a
 * LinkAnnotation into the DocumentView and gives it a solid border one unit wide in the default
 * border color.
 */
using OfficeSuite.Localization;
using PDF;
using PDF.Controls;
using PDF.Controls.Annotations;
using PDFCommon.Controls;
using System.Windows;
using System.Windows.Media;
using Point = System.Windows.Point;

namespace PDFEditorApp.Controls
{
    public class InsertLinkAnnotationHandler : InsertAnnotationHandlerBase
    {
        public InsertLinkAnnotationHandler(DocumentView documentView)
            : base(documentView)
        {
        }

        public override string TooltipText => LocalizersRegistry.Localize("SelectAreaForLinkTooltip");

        /// <summary>
        /// A new brush is built and the color string is parsed again on every read, so each caller
        /// gets its own instance.
        /// </summary>
        public override SolidColorBrush SelectionColor =>
            new SolidColorBrush((Color)ColorConverter.ConvertFromString("#30000000"));

        protected override AnnotationView CreateAnnotationView(Point startPoint)
        {
            var annotationView = DocumentView.InsertAnnotation<LinkAnnotation>(StartPoint) as LinkAnnotationView;
            annotationView.Focus();
            // The border settings are applied to the view after it has been inserted into the
            // document.
            annotationView.Color = DefaultBorderColor;
            annotationView.BorderWidth = 1;
            annotationView.BorderStyle = AnnotationBorderStyle.Solid;

            return annotationView;
        }
    }
}
