using System.Windows.Input;
using ExcelLibInterop;

namespace Spreadsheet.ViewModels
{
    /// <summary>
    /// The undo, redo and repeat commands, run by the engine on its undo list; repeat-redo redoes while there is
    /// something to redo and repeats the last command otherwise.
    /// </summary>
    public class UndoRedoViewModel
    {
        internal void DoUndo(object sender, ExecutedRoutedEventArgs e)
        {
            ExcelLib.Undo();
            e.Handled = true;
        }

        internal void CanUndo(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = ExcelLib.CanUndo();
            e.Handled = true;
        }

        internal void DoRedo(object sender, ExecutedRoutedEventArgs e)
        {
            ExcelLib.Redo();
            e.Handled = true;
        }

        internal void CanRedo(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CanRedoNow();
            e.Handled = true;
        }

        internal void DoRepeat(object sender, ExecutedRoutedEventArgs e)
        {
            ExcelLib.Repeat();
            e.Handled = true;
        }

        internal void CanRepeatCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = ExcelLib.CanRepeat();
            e.Handled = true;
        }

        internal void DoRepeatRedo(object sender, ExecutedRoutedEventArgs e)
        {
            if (CanRedoNow())
            {
                ExcelLib.Redo();
            }
            else
            {
                ExcelLib.Repeat();
            }

            e.Handled = true;
        }

        internal void CanRepeatRedo(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CanRedoNow() || ExcelLib.CanRepeat();
            e.Handled = true;
        }

        /// <summary>Commands after the undo list's position are the ones to redo.</summary>
        private static bool CanRedoNow()
        {
            return ExcelLib.UndoPosition < ExcelLib.UndoCommandNames.Count - 1;
        }
    }
}
