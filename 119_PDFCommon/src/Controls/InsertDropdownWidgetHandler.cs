using OfficeSuite.Localization;
using PDF;
using PDF.Controls.Annotations;
using System.Windows;
using Point = System.Windows.Point;

namespace PDFCommon.Controls
{
    /// <summary>
    /// Inserts a dropdown (combo box) form field, using a 200 by 20 area when no area is drawn.
    /// </summary>
    public class InsertDropdownWidgetHandler : InsertWidgetHandlerBase
    {
        private const string NameTemplate = "Dropdown";

        protected InsertDropdownWidgetHandler(PDF.Controls.DocumentView documentView)
            : base(documentView)
        {
        }

        public override string TooltipText
        {
            get
            {
                return LocalizersRegistry.Localize("SelectAreaForDropdownTooltip");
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

        public static InsertDropdownWidgetHandler Create(PDF.Controls.DocumentView documentView)
        {
            return new InsertDropdownWidgetHandler(documentView);
        }

        protected override WidgetView CreateWidget(Point pt)
        {
            return DocumentView.InsertWidget<ChoiceFormField>(pt, NameTemplate, ConfigureField);
        }

        /// <summary>
        /// The combo flag makes the choice field a dropdown, not a list box.
        /// </summary>
        private void ConfigureField(ChoiceFormField choiceField)
        {
            choiceField.IsCombo = true;
        }

        protected override void OnWidgetCreated(WidgetView view)
        {
            DocumentView.ShowWidgetEditPopout(view as WidgetEditView);
        }
    }
}
