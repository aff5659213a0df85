/*
 * Lets a user place a signature form field on a PDF document view, giving the shared
 * widget-insertion base its default size, tooltip text and field creation.
 */
using OfficeSuite.Localization;
using PDF;
using PDF.Controls;
using PDF.Controls.Annotations;
using System.Windows;
using WidgetView = PDF.Controls.Annotations.WidgetView;
using Point = System.Windows.Point;

namespace PDFCommon.Controls
{
    public class InsertSignatureWidgetHandler : InsertWidgetHandlerBase
    {
        /// <summary>
        /// Base name handed to DocumentView.InsertWidget for each new signature field.
        /// </summary>
        protected const string NameTemplate = "Signature";

        public InsertSignatureWidgetHandler(DocumentView documentView) : base(documentView)
        {

        }

        public override double DefaultRectWidth => 240;
        public override double DefaultRectHeight => 80;
        public override string TooltipText => LocalizersRegistry.Localize("SelectAreaForSignatureTooltip");

        protected override WidgetView CreateWidget(Point pt)
        {
            return DocumentView.InsertWidget<SignatureFormField>(pt, NameTemplate, null);
        }

        /// <summary>
        /// Left empty, so a new signature widget gets no extra setup after insertion.
        /// </summary>
        protected override void OnWidgetCreated(WidgetView view)
        {

        }
    }
}
