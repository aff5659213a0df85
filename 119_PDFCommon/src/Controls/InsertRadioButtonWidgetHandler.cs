/*
 * Handler that inserts radio-button widgets into the group field that the active document view
 * model remembers as its last radio-button name. GetField reuses that field while its name still
 * resolves in the form; otherwise CreateField adds a new radio field and stores its partial name
 * as the new remembered group. CreateWidget inserts the widget into that field, styles it with a
 * zero font size, a one-character caption and a default of Off, and gives it an on-state name one
 * higher than any existing ChoiceN name, which keeps widgets of the same group distinct.
 */
using OfficeSuite.Localization;
using PDF;
using PDF.Controls.Annotations;
using System;
using System.Collections.Generic;
using System.Windows;
using Point = System.Windows.Point;

namespace PDFCommon.Controls
{
    public class InsertRadioButtonWidgetHandler : InsertWidgetHandlerBase
    {
        private const string NameTemplate = "Group";
        private const string ChoiceTemplate = "Choice";

        protected InsertRadioButtonWidgetHandler(PDF.Controls.DocumentView documentView)
            : base(documentView)
        {

        }

        public override string TooltipText
        {
            get
            {
                return LocalizersRegistry.Localize("SelectAreaForRadioButtonTooltip");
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

        public static InsertRadioButtonWidgetHandler Create(PDF.Controls.DocumentView documentView)
        {
            return new InsertRadioButtonWidgetHandler(documentView);
        }

        protected override WidgetView CreateWidget(Point pt)
        {
            ButtonFormField field = GetField();
            var view = DocumentView.InsertWidget<ButtonFormField>(pt, field) as WidgetEditView;
            var style = view.DefaultStyle;
            style.FontSize = 0.0;
            view.DefaultStyle = style;
            view.NormalCaption = 'l'.ToString();
            view.DefaultValue = "Off";
            view.AppearanceStateOn = CalculateChoice(view.Field as ButtonFormField);

            return view;
        }

        /// <summary>
        /// Scans the field's existing on-state names and returns the name after the highest
        /// numbered one. For example, states Choice1 and Choice3 give Choice4, and no matching
        /// states give Choice1. Names whose suffix is not an integer are ignored.
        /// </summary>
        private string CalculateChoice(ButtonFormField field)
        {
            IEnumerable<string> choises = field.GetWidgetAppearancesStateOn();
            int number = 1;
            foreach (string choise in choises)
            {
                int newNumber;
                // Substring(6) skips the six characters of the ChoiceTemplate prefix before
                // parsing the number.
                if (choise.StartsWith(ChoiceTemplate) && int.TryParse(choise.Substring(6), out newNumber) && newNumber >= number)
                {
                    number = newNumber + 1;
                }
            }
            return string.Format("{0}{1}", ChoiceTemplate, number);
        }

        private ButtonFormField GetField()
        {
            var form = PDFApplication.ActivePdfDocumentViewModel.Document.Document.Form;
            var fieldName = PDFApplication.ActivePdfDocumentViewModel.LastRadioButtonName;

            // With no remembered group name, a fresh group field is created.
            if (fieldName == null)
            {
                return CreateField(form);
            }
            else
            {
                // If the remembered name no longer resolves to a button field in the form, a new
                // group is created instead.
                ButtonFormField preferedField = form.FindField(fieldName) as ButtonFormField;
                if (preferedField == null)
                {
                    return CreateField(form);
                }

                return preferedField;
            }
        }
        private ButtonFormField CreateField(Form form)
        {
            ButtonFormField field = (ButtonFormField)form.AddField<ButtonFormField>(NameTemplate);
            PDFApplication.ActivePdfDocumentViewModel.LastRadioButtonName = field.PartialName;
            field.IsRadioButton = true;
            field.IsPushButton = false;
            // In PDF terms, a selected option can't be toggled off by clicking it again, and
            // options that share an on-state don't switch on together.
            field.IsNoToggleToOff = true;
            field.IsRadiosInUnison = false;
            return field;
        }

        protected override void OnWidgetCreated(WidgetView view)
        {
            DocumentView.ShowWidgetEditPopout(view as WidgetEditView);
        }
    }
}
