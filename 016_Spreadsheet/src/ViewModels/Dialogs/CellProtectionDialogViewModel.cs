using System.ComponentModel;
using ExcelLibInterop;

namespace Spreadsheet.ViewModels.Dialogs
{
    /// <summary>
    /// The Protection page of the Format Cells dialog: the cells' locked and hidden-formula flags (null while the
    /// selection mixes them), which take effect once the sheet is protected.
    /// </summary>
    public class CellProtectionDialogViewModel : INotifyPropertyChanged
    {
        private bool? locked;
        private bool? hidden;

        public CellProtectionDialogViewModel(Format format)
        {
            locked = format?.Protection?.Locked;
            hidden = format?.Protection?.FormulaHidden;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public bool? Locked
        {
            get => locked;
            set { locked = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Locked))); }
        }

        public bool? Hidden
        {
            get => hidden;
            set { hidden = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Hidden))); }
        }

        public Protection GetData() => new Protection { Locked = locked, FormulaHidden = hidden };
    }
}
