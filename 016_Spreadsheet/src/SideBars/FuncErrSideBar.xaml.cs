/*
 * Lists imported formula errors in WrongFormulas. Selecting one selects that formula in the
 * spreadsheet, and double-clicking one runs the Edit command. When the hosting side bar's close
 * button is pressed, the formula-errors banderol in the main window shows its buttons again.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MiraLor;
using MiraLor.Banderols.UI;
using MiraLor.Banderols.UI.FormulaErrorsBanderol;
using ExcelLibInterop;

namespace Spreadsheet.SideBars;

public partial class FuncErrSideBar : UserControl
{
    public FuncErrSideBar()
    {
        InitializeComponent();

        Loaded += FuncErrSideBar_Loaded;
    }

    /// <summary>
    /// Expects the Parent to be a SideBarBase whose template has a PART_CloseButton; the hook is
    /// made on Loaded because template parts are not available in the constructor.
    /// </summary>
    private void FuncErrSideBar_Loaded(object sender, RoutedEventArgs e)
    {
        (Parent as SideBarBase)
            .GetRequiredTemplateChild<FrameworkElement>("PART_CloseButton")
            .PreviewMouseDown += B_PreviewMouseDown;
    }

    private void B_PreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
        // Any missing window, view model or banderol makes vm null, and the press is then ignored.
        var vm = (Application.Current.MainWindow as MSWindow)?.ViewModel.BanderolsViewModel
            ?.Banderols?.OfType<FormulaErrorsBanderolViewModel>().FirstOrDefault();

        if (vm != null)
            vm.IsButtonsVisible = true;
    }

    public void SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        if (this.WrongFormulas.SelectedItem is ImportedFormulaErrorInfo error)
        {
            ExcelLib.SelectWrongFormula(error.FormulaId);
        }
    }

    public void DoubleClick(object sender, MouseButtonEventArgs e)
    {
        // Rows whose data context is not an ImportedFormulaErrorInfo do not start an edit.
        var dataContext = (e.OriginalSource as FrameworkElement).DataContext;

        if (dataContext is ImportedFormulaErrorInfo)
        {
            Edit.Command?.Execute(null);
        }

    }
}
