/*
 * Handler that inserts a text form field into a user-chosen area, 200 wide by 20 high by default.
 * CreateWidget asks the document view to insert a text field named from the Text template without
 * further setup. OnWidgetCreated then opens the widget edit popout for the new widget so its
 * properties can be adjusted.
 */
using OfficeSuite.Localization;
using PDF;
using PDF.Controls.Annotations;
using System.Windows;
using Point = System.Windows.Point;

namespace PDFCommon.Controls
{
    public class InsertTextWidgetHandler : InsertWidgetHandlerBase
    {
        private const string NameTemplate = "Text";

        protected InsertTextWidgetHandler(PDF.Controls.DocumentView documentView)
            : base(documentView)
        {

        }

        public override string TooltipText
        {
            get
            {
                return LocalizersRegistry.Localize("SelectAreaForTextFieldTooltip");
            }
        }

        public override double DefaultRectHeight
        {
            get
            {
                return 20;
            }
        }

        public override double DefaultRectWidth
        {
            get
            {
                return 200;
            }
        }

        public static InsertTextWidgetHandler Create(PDF.Controls.DocumentView documentView)
        {
            return new InsertTextWidgetHandler(documentView);
        }

        protected override WidgetView CreateWidget(Point pt)
        {
            return DocumentView.InsertWidget<TextFormField>(pt, NameTemplate, null);
        }

        protected override void OnWidgetCreated(WidgetView view)
        {
            // The as-cast passes null to the popout call if the created view is not a
            // WidgetEditView.
            DocumentView.ShowWidgetEditPopout(view as WidgetEditView);
        }
    }
}
