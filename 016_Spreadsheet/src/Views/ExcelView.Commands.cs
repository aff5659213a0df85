using System.Windows.Input;
using ExcelLibInterop;
using Spreadsheet.Controls;
using Spreadsheet.Utils;

namespace Spreadsheet.Views
{
    /// <summary>
    /// The sheet view's part in the window's commands (CommandsDispatcher reaches it as its View): moving the reference
    /// that a formula being edited picks on the sheet, moving the selection, centring the active cell, and the error
    /// check smart tag of the active cell (convert to number, ignore, open its menu).
    /// </summary>
    public partial class ExcelView
    {
        // The id of the error check smart tag among the view's overlay objects.
        private const int ErrorCheckSmartTagId = 4;

        /// <summary>Moves (or, with Shift, extends) the reference that the formula being edited picks on the sheet.</summary>
        internal void MoveActiveReference(SelectionMoveDirection direction, object sender, ExecutedRoutedEventArgs e)
        {
            if (excelView == null || Busy)
            {
                return;
            }
            excelView.moveActiveReference((int)direction, (Keyboard.Modifiers & ModifierKeys.Shift) != 0);
            e.Handled = true;
        }

        /// <summary>Moves the selection, or extends it, in the given direction, and keeps it in view.</summary>
        internal void MoveSelection(SelectionMoveDirection direction, bool extend)
        {
            if (excelView == null || Busy)
            {
                return;
            }
            excelView.moveSelection((int)direction, extend);
            excelView.makeSelectionVisible();
        }

        internal void GotoSelectedCell()
        {
            excelView?.centerActiveCell();
        }

        /// <summary>The numbers stored as text in the selection become numbers.</summary>
        internal void ConvertSelectionToNumber()
        {
            ExcelLib.ConvertSelectionToNumber();
            UpdateErrorCheckSmartTag();
        }

        /// <summary>The selection's errors of the kinds that the error checks report are ignored from now on.</summary>
        internal void IgnoreSelectionErrors()
        {
            ExcelLib.IgnoreSelectionErrors(ExcelSharedSettings.ErrorChecking.Kinds());
            UpdateErrorCheckSmartTag();
        }

        /// <summary>Opens the menu of the smart tag beside the active cell, where the error checks report an error in it.</summary>
        internal void OpenErrorCheckSmartTag()
        {
            ErrorCheckKindNET kinds = ExcelLib.GetActiveCellErrorChecks() & ExcelSharedSettings.ErrorChecking.Kinds();
            if (kinds == 0)
            {
                return;
            }
            var smartTag = GetOverlayObjectWithId(ErrorCheckSmartTagId) as ErrorCheckSmartTag ?? new ErrorCheckSmartTag();
            smartTag.ChangeCell(ExcelLib.ActiveRange, kinds);
            SetOverlayObjectWithId(ErrorCheckSmartTagId, smartTag);
            UpdateOverlayObjectPosition(ErrorCheckSmartTagId);
            smartTag.OpenMenu();
        }
    }
}
