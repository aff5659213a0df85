/*
 * Handler that inserts a signature form field into a user-chosen area, 240 by 80 by default.
 * CreateWidget has the document view insert a signature field named from the Signature template
 * with no extra configuration. OnWidgetCreated does nothing, so unlike the check-box, radio-button
 * and text handlers, no edit popout is opened after insertion.
 */
using OfficeSuite.Localization;
using PDF;
using PDF.Controls.Annotations;
using System.Windows;
using Point = System.Windows.Point;

namespace PDFCommon.Controls
{
    public class InsertSignatureWidgetHandler : InsertWidgetHandlerBase
    {
        private const string NameTemplate = "Signature";

        /// <summary>
        /// The constructor is protected, so instances come from the static Create factory.
        /// </summary>
        protected InsertSignatureWidgetHandler(PDF.Controls.DocumentView documentView)
            : base(documentView)
        {
        }

        public static InsertSignatureWidgetHandler Create(PDF.Controls.DocumentView documentView)
        {
            return new InsertSignatureWidgetHandler(documentView);
        }

        public override double DefaultRectWidth
        {
            get
            {
                return 240;
            }
        }

        public override double DefaultRectHeight
        {
            get
            {
                return 80;
            }
        }

        public override string TooltipText
        {
            get
            {
                return LocalizersRegistry.Localize("SelectAreaForSignatureTooltip");
            }
        }

        protected override WidgetView CreateWidget(Point pt)
        {
            return DocumentView.InsertWidget<SignatureFormField>(pt, NameTemplate, null);
        }

        protected override void OnWidgetCreated(WidgetView view)
        {
        }
    }
}
