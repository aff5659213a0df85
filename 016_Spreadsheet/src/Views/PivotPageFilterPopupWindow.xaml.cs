/*
 * Popup window for a pivot page filter that maps apply and cancel commands to the page filter view
 * model on the shared main model. Apply runs that view model's multi-choice filter command before
 * clearing the reference, while cancel only clears it; both then close the window.
 */
using ExcelApp;
using System.Windows;
using System.Windows.Input;

namespace Spreadsheet.Views;

public partial class PivotPageFilterPopupWindow : MiraLor.Controls.ResizablePopupWindow
{
    public PivotPageFilterPopupWindow()
    {
        InitializeComponent();
        InitInputBindings();
    }

    private void InitInputBindings()
    {
        CommandBindings.Add(new(ExcelCommands.ApplyFilterChanges, ApplyFilterChanges));
        CommandBindings.Add(new(ExcelCommands.CancelFilterChanges, CancelFilterChanges));
    }

    private void CancelFilterChanges(object sender, ExecutedRoutedEventArgs e)
    {
        ViewModels.ViewModelsFactory.MainModel.PivotPageFilterViewModel = null;
        this.Close();
    }

    private void ApplyFilterChanges(object sender, ExecutedRoutedEventArgs e)
    {
        // Must run before the reference is cleared on the next line.
        ViewModels.ViewModelsFactory.MainModel.PivotPageFilterViewModel.ApplyMultiChoiceFilter.Execute(null);
        ViewModels.ViewModelsFactory.MainModel.PivotPageFilterViewModel = null;
        this.Close();
    }
}
