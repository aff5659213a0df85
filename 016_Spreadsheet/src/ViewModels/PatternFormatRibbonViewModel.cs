using System.ComponentModel;
using ExcelLibInterop;

namespace Spreadsheet.ViewModels
{
    /// <summary>
    /// The fill (pattern) part of the selection's format, as the ribbon's fill commands set it; ViewModelsFactory hands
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
    }
}
