using OfficeSuite.Localization;
using PDF;
using PDF.Controls.Annotations;
using System.Windows;
using Point = System.Windows.Point;

namespace PDFCommon.Controls
{
    /// <summary>
    /// Inserts a list box form field, using a 200 by 60 area when no area is drawn.
    /// </summary>
    public class InsertListboxWidgetHandler : InsertWidgetHandlerBase
    {
        private const string NameTemplate = "Listbox";

        protected InsertListboxWidgetHandler(PDF.Controls.DocumentView documentView)
            : base(documentView)
        {
        }

        public override string TooltipText
        {
            get
            {
                return LocalizersRegistry.Localize("SelectAreaForListboxTooltip");
            }
        }

        public override double DefaultRectHeight
        {
            get
            {
                return 60;
            }
        }

        public override double DefaultRectWidth
        {
            get
            {
                return 200;
            }
        }

        public static InsertListboxWidgetHandler Create(PDF.Controls.DocumentView documentView)
        {
            return new InsertListboxWidgetHandler(documentView);
        }

        protected override WidgetView CreateWidget(Point pt)
        {
            return DocumentView.InsertWidget<ChoiceFormField>(pt, NameTemplate, ConfigureField);
        }

        /// <summary>
        /// Without the combo flag the choice field is a list box.
        /// </summary>
        private void ConfigureField(ChoiceFormField choiceField)
        {
            choiceField.IsCombo = false;
        }

        protected override void OnWidgetCreated(WidgetView view)
        {
            DocumentView.ShowWidgetEditPopout(view as WidgetEditView);
        }
    }
}
