using System.Windows.Input;
using ExcelLibInterop;

namespace Spreadsheet.ViewModels
{
    /// <summary>
    /// The protection part of the selection's format, as the ribbon's lock-cell command sets it; the SelectionViewModel
    /// holds it and ViewModelsFactory hands it on. Lock Cell locks the selected cells, or unlocks them when they all
    /// are; the lock takes effect once the sheet is protected, so it is set while the sheet is not.
    /// </summary>
    public class ProtectionFormatRibbonViewModel
    {
        internal void DoLockCell(object sender, ExecutedRoutedEventArgs e)
        {
            bool locked = ExcelLib.GetSelectionFormat(out Format format) && format.Protection?.Locked == true;
            ExcelLib.ApplySelectionFormat(new Format { Protection = new Protection { Locked = !locked } });
            e.Handled = true;
        }

        internal void CommonCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = AlignmentFormatRibbonViewModel.CanApplyFormat && !ExcelLib.IsActiveSheetProtected();
        }
    }
}
