/*
 * Handler that inserts a check-box form field into a user-chosen area, 20 by 20 by default, and
 * then opens the widget edit popout for it. CreateWidget asks the document view to insert a button
 * field named from the CheckBox template. ConfigureField clears the radio and push-button flags so
 * the field behaves as a check box. The new widget then gets a zero font size, a one-character
 * normal caption and a default value of Off.
 */
using OfficeSuite.Localization;
using PDF;
using PDF.Controls;
using PDF.Controls.Annotations;
using System.Windows;
using Point = System.Windows.Point;

namespace PDFCommon.Controls
{
    public class InsertCheckBoxWidgetHandler : InsertWidgetHandlerBase
    {
        private const string NameTemplate = "CheckBox";

        /// <summary>
        /// The constructor is protected, so instances come from the static Create factory.
        /// </summary>
        protected InsertCheckBoxWidgetHandler(DocumentView documentView)
            : base(documentView)
        {

        }

        public override string TooltipText
        {
            get
            {
                return LocalizersRegistry.Localize("SelectAreaForCheckboxTooltip");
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
                return 20;
            }
        }

        public static InsertCheckBoxWidgetHandler Create(DocumentView documentView)
        {
            return new InsertCheckBoxWidgetHandler(documentView);
        }

        protected override WidgetView CreateWidget(Point pt)
        {
            var view = DocumentView.InsertWidget<ButtonFormField>(pt, NameTemplate, ConfigureField) as WidgetEditView;
            var style = view.DefaultStyle;
            style.FontSize = 0.0;
            view.DefaultStyle = style;
            view.NormalCaption = '3'.ToString();
            view.DefaultValue = "Off";

            return view;
        }

        private void ConfigureField(ButtonFormField buttonField)
        {
            buttonField.IsRadioButton = false;
            buttonField.IsPushButton = false;
        }

        protected override void OnWidgetCreated(WidgetView view)
        {
            DocumentView.ShowWidgetEditPopout(view as WidgetEditView);
        }
    }
}
