using System.ComponentModel;
using System.Windows.Input;
using ExcelLibInterop;

namespace Spreadsheet.ViewModels
{
    /// <summary>
    /// The fill (pattern) part of the selection's format, as the ribbon's fill command sets it; ViewModelsFactory hands
    /// out the one instance. Whether its commands can run follows the same rule as the font's, which asks it to
    /// re-evaluate when its own state flips.
    /// </summary>
    public class PatternFormatRibbonViewModel : INotifyPropertyChanged
    {
        private bool canExecute;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// True outside long operations while the selection accepts a cell format (or editing is gate-restricted);
        /// the change is notified only when it flips.
        /// </summary>
        public bool CanExecute()
        {
            var newCanExecute = !ViewModelsFactory.DocumentViewModel.IsInLongOperation &&
                                (ExcelLib.CanApplyCellFormat() || MiraLor.Commands.BeginEditGate.IsEditingRestricted);
            if (canExecute != newCanExecute)
            {
                canExecute = newCanExecute;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(CanExecute)));
            }

            return canExecute;
        }

        internal void CommonCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CanExecute();
        }

        /// <summary>
        /// Fills the selection with the colour of the command's parameter (a solid fill); no colour (the no-fill
        /// choice) clears the fill.
        /// </summary>
        internal void DoSetFillColor(object sender, ExecutedRoutedEventArgs e)
        {
            var pattern = e.Parameter is System.Windows.Media.Color color
                ? new Pattern { Type = EPatternType.xlPatternSolid, ForeColor = color }
                : new Pattern { Type = EPatternType.xlPatternNone };
            ExcelLib.ApplySelectionFormat(new Format { Pattern = pattern });
            e.Handled = true;
        }
    }
}
