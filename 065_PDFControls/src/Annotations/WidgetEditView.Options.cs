using System.Collections.Generic;

namespace PDF.Controls.Annotations
{
    /// <summary>
    /// The settings of the widget's field that the form field properties' option pages (092's WidgetOptions view
    /// models) read and set: the text field's, the choice field's options, the buttons' state and the signature
    /// field's lock on signing. Each reaches the field of the widget's kind.
    /// </summary>
    public partial class WidgetEditView
    {
        private TextFormField TextField => (TextFormField)Field;

        private ChoiceFormField ChoiceField => (ChoiceFormField)Field;

        private ButtonFormField ButtonField => (ButtonFormField)Field;

        private SignatureFormField SignatureField => (SignatureFormField)Field;

        public int MaxLength
        {
            get { return TextField.MaxLength; }
            set { TextField.MaxLength = value; }
        }

        public bool IsMultiline
        {
            get { return TextField.IsMultiline; }
            set { TextField.IsMultiline = value; }
        }

        public bool IsPassword
        {
            get { return TextField.IsPassword; }
            set { TextField.IsPassword = value; }
        }

        public bool IsComb
        {
            get { return TextField.IsComb; }
            set { TextField.IsComb = value; }
        }

        public bool IsRichText
        {
            get { return TextField.IsRichText; }
            set { TextField.IsRichText = value; }
        }

        public bool DoNotScroll
        {
            get { return TextField.DoNotScroll; }
            set { TextField.DoNotScroll = value; }
        }

        public int TextAlignment
        {
            get { return Field.TextAlignment; }
            set { Field.TextAlignment = value; }
        }

        public bool IsSortItems
        {
            get { return ChoiceField.IsSortItems; }
            set { ChoiceField.IsSortItems = value; }
        }

        public bool IsCommitOnSelect
        {
            get { return ChoiceField.IsCommitOnSelect; }
            set { ChoiceField.IsCommitOnSelect = value; }
        }

        public bool IsMultiSelect
        {
            get { return ChoiceField.IsMultiSelect; }
            set { ChoiceField.IsMultiSelect = value; }
        }

        public bool IsEditComboTextAllowed
        {
            get { return ChoiceField.IsEditComboTextAllowed; }
            set { ChoiceField.IsEditComboTextAllowed = value; }
        }

        /// <summary>The names that the choice field's options show, in their order.</summary>
        public IEnumerable<string> Options => ChoiceField.Options;

        /// <summary>The first option that the widget has selected; -1 for none. Setting it selects that one alone.</summary>
        public int SelectedOption
        {
            get
            {
                for (int i = 0; i < Widget.OptionsCount; i++)
                {
                    if (Widget.IsOptionSelected(i))
                        return i;
                }
                return -1;
            }
            set
            {
                Widget.ClearSelection();
                if (value >= 0)
                    Widget.SelectOption(value);
            }
        }

        public string GetOptionExportValue(int index) => ChoiceField.GetOptionExportValue(index);

        /// <summary>Adds an option (a null export value: it exports its name), and gives its index.</summary>
        public int AddChoiceOption(string name, string exportValue) => ChoiceField.AddOption(name, exportValue);

        /// <summary>Gives the option at index a new name and export value; false where the field has no such option.</summary>
        public bool EditOption(int index, string name, string exportValue)
        {
            if (index < 0 || index >= Widget.OptionsCount)
                return false;
            ChoiceField.SetOption(index, name, exportValue);
            return true;
        }

        public void DeleteOption(int index) => ChoiceField.DeleteOption(index);

        public void MoveOption(int fromIndex, int toIndex) => ChoiceField.MoveOption(fromIndex, toIndex);

        public bool IsRadiosInUnison
        {
            get { return ButtonField.IsRadiosInUnison; }
            set { ButtonField.IsRadiosInUnison = value; }
        }

        /// <summary>Whether the check box or radio button is on.</summary>
        public bool IsChecked
        {
            get { return Widget.IsChecked; }
            set { Widget.IsChecked = value; }
        }

        /// <summary>Which fields signing the signature field locks.</summary>
        public FieldsLockAction LockOnSignAction
        {
            get { return SignatureField.LockAction; }
            set { SignatureField.LockAction = value; }
        }

        /// <summary>The fields that signing locks where LockOnSignAction names them.</summary>
        public IEnumerable<string> LockFieldNames => SignatureField.LockFieldNames;

        public void SetLockOnSignFieldNames(IEnumerable<string> names) => SignatureField.SetLockFieldNames(names);

        /// <summary>The full names of the document's form fields.</summary>
        public IEnumerable<string> GetFormFieldNames() => Document.Form.GetFieldNames();
    }
}
