/*
 * Edits a pivot value field through a copy of the given AxisField, which Result exposes once
 * editing is done. Seven summarizing functions are offered. Picking a different one clears the
 * custom name, switches the subtotal kind, asks the field's owner for a unique name among the
 * other fields, and then refreshes Name. Name holds the text the user edits. ValidateChanges
 * rejects a name that another field already displays. The apply command stores that name as
 * CustomName only when it differs from the generated display name. The number format command edits
 * the copy's format through a dialog.
 */
namespace Spreadsheet.ViewModels.Dialogs
{
    internal class PivotValueFieldSettingsDialogViewModel : System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Working copy that every edit in this view model goes to and that Result returns.
        /// </summary>
        Spreadsheet.ViewModels.SideBars.PivotTables.AxisField field;
        System.Collections.Generic.List<SummarizingFunction> sumarizing_functions;
        MiraLor.DelegateCommand number_format_command;
        MiraLor.DelegateCommand apply_changes_command;
        /// <summary>
        /// Value fields currently in the pivot, checked for name clashes both here and by
        /// GenerateUniqueName.
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<Spreadsheet.ViewModels.SideBars.PivotTables.AxisField> _actualFields;
        /// <summary>
        /// Field being edited, kept so duplicate checks can skip it by reference.
        /// </summary>
        private Spreadsheet.ViewModels.SideBars.PivotTables.AxisField _originalField;
        /// <summary>
        /// Name text shown in the dialog; it can differ from field.DisplayName until DoApplyChanges
        /// copies it into CustomName.
        /// </summary>
        private string _name;

        public PivotValueFieldSettingsDialogViewModel(Spreadsheet.ViewModels.SideBars.PivotTables.AxisField fld, System.Collections.ObjectModel.ObservableCollection<Spreadsheet.ViewModels.SideBars.PivotTables.AxisField> actualFields)
        {
            _originalField = fld;
            _actualFields = actualFields;
            // Only the seven properties below are copied; any other AxisField state keeps its
            // default on the copy.
            field = new Spreadsheet.ViewModels.SideBars.PivotTables.AxisField();

            field.Index = fld.Index;
            field.Name = fld.Name;
            field.Owner = fld.Owner;
            field.SubtotalKind = fld.SubtotalKind;
            field.UseKindForName = fld.UseKindForName;
            field.CustomName = fld.CustomName;
            field.NumberFormat = fld.NumberFormat;

            // List order is the order shown to the user; SelectedFunction matches entries by
            // SubtotalType, not by position.
            sumarizing_functions = new System.Collections.Generic.List<SummarizingFunction>();
            sumarizing_functions.Add(new SummarizingFunction()
            {
                DisplayName = OfficeSuite.Localization.Resources.OfficeStrings.pivotSum,
                SubtotalType = ExcelLibInterop.SubtotalType.xlSum
            });
            sumarizing_functions.Add(new SummarizingFunction()
            {
                DisplayName = OfficeSuite.Localization.Resources.OfficeStrings.pivotCount,
                SubtotalType = ExcelLibInterop.SubtotalType.xlCount
            });
            sumarizing_functions.Add(new SummarizingFunction()
            {
                DisplayName = OfficeSuite.Localization.Resources.OfficeStrings.pivotAverage,
                SubtotalType = ExcelLibInterop.SubtotalType.xlAverage
            });
            sumarizing_functions.Add(new SummarizingFunction()
            {
                DisplayName = OfficeSuite.Localization.Resources.OfficeStrings.pivotMax,
                SubtotalType = ExcelLibInterop.SubtotalType.xlMax
            });
            sumarizing_functions.Add(new SummarizingFunction()
            {
                DisplayName = OfficeSuite.Localization.Resources.OfficeStrings.pivotMin,
                SubtotalType = ExcelLibInterop.SubtotalType.xlMin
            });
            sumarizing_functions.Add(new SummarizingFunction()
            {
                DisplayName = OfficeSuite.Localization.Resources.OfficeStrings.pivotProduct,
                SubtotalType = ExcelLibInterop.SubtotalType.xlProduct
            });
            sumarizing_functions.Add(new SummarizingFunction()
            {
                DisplayName = OfficeSuite.Localization.Resources.OfficeStrings.pivotCountNumbers,
                SubtotalType = ExcelLibInterop.SubtotalType.xlCountNums
            });

            number_format_command = new MiraLor.DelegateCommand((arg) => { DoFormatNumber(); });
            apply_changes_command = new MiraLor.DelegateCommand((arg) => { DoApplyChanges(); });

            // set default value
            _name = field.DisplayName;
        }

        public System.Windows.Input.ICommand ApplyChanges { get { return apply_changes_command; } }
        public System.Windows.Input.ICommand NumberFormatCommand { get { return number_format_command; } }

        public Spreadsheet.ViewModels.SideBars.PivotTables.AxisField Result { get { return this.field; } }
        public string SourceName { get { return this.field.Name; } }

        public System.Collections.Generic.List<SummarizingFunction> Functions { get { return sumarizing_functions; } }
        public SummarizingFunction SelectedFunction
        {
            // Yields null when the field's SubtotalKind is none of the seven listed kinds.
            get { return sumarizing_functions.Find((arg) => arg.SubtotalType == this.field.SubtotalKind); }
            set
            {
                if(value.SubtotalType != this.field.SubtotalKind)
                {
                    // Dropping the custom name first lets the display name be regenerated for the
                    // new function instead of keeping text the user typed earlier.
                    this.field.CustomName = null;
                    this.field.SubtotalKind = value.SubtotalType;
                    // With no Owner, no unique name is generated and DisplayName is used as it
                    // stands.
                    this.field.Owner?.GenerateUniqueName(this.field, _actualFields, _originalField);
                    // The Name setter raises "Name" only when the text changes; the explicit raise
                    // below notifies listeners either way.
                    Name = this.field.DisplayName;
                    RaisePropertyChanged("SelectedFunction");
                    RaisePropertyChanged("Name");
                }
            }
        }

        private void RaisePropertyChanged(string property_name)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(property_name));
        }

        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                if (value != _name)
                {
                    _name = value;
                    RaisePropertyChanged("Name");
                }
            }
        }

        /// <summary>
        /// Compares _name with the DisplayName of every other field using case-sensitive string
        /// equality, so "Sum of A" and "sum of A" do not clash. On the first match it shows the
        /// duplicate-name error and returns false.
        /// </summary>
        public bool ValidateChanges()
        {
            foreach (Spreadsheet.ViewModels.SideBars.PivotTables.AxisField fld in _actualFields)
            {
                if (_originalField != fld && fld.DisplayName == _name)
                {
                    MiraLor.GaldeTix.Show(OfficeSuite.Localization.Resources.OfficeStrings.Err_DuplicatedPivotFieldName);
                    return false;
                }
            }

            return true;
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        void DoFormatNumber()
        {
            // The dialog starts from the copy's current format; only a true result replaces it, so
            // cancel leaves the format unchanged.
            var dlg = new Spreadsheet.Dialogs.PivotFieldNumberFormatDialog(field.NumberFormat);
            if (dlg.ShowDialog() == true)
            {
                field.NumberFormat = dlg.Data;
            }
        }

        void DoApplyChanges()
        {
            // Example: if the display name is "Sum of Sales" and the user kept it, CustomName is
            // not touched, so the name keeps following the function.
            if (field.DisplayName != _name)
            {
                field.CustomName = _name;
            }
        }
    }
}
