using OfficeSuite.Localization;
using PDF;
using PDF.Controls.Annotations;
using System.Windows;
using Point = System.Windows.Point;

namespace PDFCommon.Controls
{
    /// <summary>
    /// Inserts a push button form field, using a 100 by 20 area when no area is drawn.
    /// </summary>
    public class InsertPushButtonWidgetHandler : InsertWidgetHandlerBase
    {
        private const string NameTemplate = "Button";

        protected InsertPushButtonWidgetHandler(PDF.Controls.DocumentView documentView)
            : base(documentView)
        {
        }

        public override string TooltipText
        {
            get
            {
                return LocalizersRegistry.Localize("SelectAreaForPushButtonTooltip");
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
                return 100;
            }
        }

        public static InsertPushButtonWidgetHandler Create(PDF.Controls.DocumentView documentView)
        {
            return new InsertPushButtonWidgetHandler(documentView);
        }

        protected override WidgetView CreateWidget(Point pt)
        {
            return DocumentView.InsertWidget<ButtonFormField>(pt, NameTemplate, ConfigureField);
        }

        /// <summary>
        /// The push-button flag makes the button field a push button, not a check box or radio button.
        /// </summary>
        private void ConfigureField(ButtonFormField buttonField)
        {
            buttonField.IsRadioButton = false;
            buttonField.IsPushButton = true;
        }

        protected override void OnWidgetCreated(WidgetView view)
        {
            DocumentView.ShowWidgetEditPopout(view as WidgetEditView);
        }
    }
}
