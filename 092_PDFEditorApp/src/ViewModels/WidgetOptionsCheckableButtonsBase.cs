/*
 * Edits the settings that checkable widgets share: caption style, export value and whether the
 * widget starts checked. Each setter acts only when SetProperty reports a change, writing to the
 * WidgetEditView first and then calling SaveChanges. Init must run first. It loads the widget's
 * current values straight into the fields, bypassing the setters, so opening the panel saves
 * nothing.
 */
using System.Collections.Generic;
using PDF.Controls.Annotations;
using PDFCommon.Enums;

namespace PDFEditorApp.ViewModels
{
    public partial class WidgetOptionsCheckableButtonsBase : WidgetOptionsBase
    {
        private ButtonCaption buttonStyle;
        private bool isCheckedByDefault;
        private string exportValue;

        public WidgetOptionsCheckableButtonsBase(WidgetEditView widgetEditView)
            : base(widgetEditView)
        {

        }

        public ButtonCaption ButtonStyle
        {
            get { return buttonStyle; }
            set
            {
                if (SetProperty(ref buttonStyle, value))
                {
                    // The caption is the single character whose code is the enum value.
                    string strValue = new string((char)value, 1);
                    widgetEditView.NormalCaption = strValue;
                    SaveChanges();
                }
            }
        }

        public bool IsCheckedByDefault
        {
            get { return isCheckedByDefault; }
            set
            {
                if (SetProperty(ref isCheckedByDefault, value))
                {
                    // The default value is the export value when this is on and "Off" when it is
                    // off. Turning it on also checks the widget if it was unchecked.
                    widgetEditView.DefaultValue = value ? ExportValue : "Off";
                    if (value && widgetEditView.IsChecked == false)
                    {
                        widgetEditView.IsChecked = true;
                    }
                    SaveChanges();
                }
            }
        }

        public string ExportValue
        {
            get { return exportValue; }
            set
            {
                if (SetProperty(ref exportValue, value))
                {
                    // Changing the export value does not update an existing default value.
                    widgetEditView.AppearanceStateOn = value;
                    SaveChanges();
                }
            }
        }

        public override void Init()
        {
            buttonStyle = this.StringToButtonCaption(widgetEditView.NormalCaption);
            exportValue = widgetEditView.AppearanceStateOn;
            // Checked-by-default is not stored anywhere; it is true only when the widget's default
            // value equals the export value.
            isCheckedByDefault = widgetEditView.DefaultValue == ExportValue;
        }

        private ButtonCaption StringToButtonCaption(string value)
        {
            // Only one-character captions are matched. A caption of any other length, or a
            // character that matches nothing, gives Check.
            if (value.Length == 1)
            {
                char firstChar = value[0];
                // The values in ButtonStyleOptions are tried first, then a fixed table that maps
                // further characters onto the styles.
                foreach (ButtonCaption buttonStyle in this.ButtonStyleOptions)
                {
                    if (firstChar == (char)buttonStyle)
                    {
                        return buttonStyle;
                    }
                }

                var buttonStyleMappedValues = new Dictionary<char, ButtonCaption>()
                {
                    { '4', ButtonCaption.Check },
                    { '5', ButtonCaption.Cross },
                    { '6', ButtonCaption.Cross },
                    { '7', ButtonCaption.Cross },
                    { 'A', ButtonCaption.Star },
                    { 'K', ButtonCaption.Star },
                    { 'P', ButtonCaption.Star },
                    { 'm', ButtonCaption.Circle },
                };

                foreach (var item in buttonStyleMappedValues)
                {
                    if (item.Key == firstChar)
                    {
                        return item.Value;
                    }
                }
            }

            return ButtonCaption.Check;
        }
    }
}
