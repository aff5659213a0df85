using System.Windows.Input;
using ExcelLibInterop;

namespace Spreadsheet.ViewModels
{
    /// <summary>
    /// The borders part of the selection's format, as the ribbon's border commands set it; the SelectionViewModel holds
    /// it and ViewModelsFactory hands it on. A preset draws (or clears) the selection's edges and its inner lines as the
    /// engine lays them out.
    /// </summary>
    public class BordersFormatRibbonViewModel
    {
        internal void DoSetBorders(object sender, ExecutedRoutedEventArgs e, PredefinedBorders borders)
        {
            ExcelLib.ApplyPredefinedBorders((int)borders);
            e.Handled = true;
        }

        internal void CommonCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = AlignmentFormatRibbonViewModel.CanApplyFormat;
        }
    }
}
