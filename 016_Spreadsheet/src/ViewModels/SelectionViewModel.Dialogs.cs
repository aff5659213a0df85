using System.Windows.Input;
using ExcelLibInterop;
using Spreadsheet.Dialogs;
using Spreadsheet.Services;
using Spreadsheet.ViewModels.Dialogs;
using Spreadsheet.ViewModels.SideBars;

namespace Spreadsheet.ViewModels
{
    /// <summary>
    /// The selection's commands that ask first, in a dialog or a side bar: names, hyperlinks, row heights and column
    /// widths, data validation and conditional formats. Each dialog opens over the window of the command's source
    /// (DialogService) and the engine does what it confirms.
    /// </summary>
    public partial class SelectionViewModel
    {
        private double rowHeight;
        private double columnWidth;

        /// <summary>The row height that the row height dialog edits, in points.</summary>
        public double RowHeight
        {
            get => rowHeight;
            set { rowHeight = value; OnPropertyChanged(nameof(RowHeight)); }
        }

        /// <summary>The column width that the column width dialog edits, in characters.</summary>
        public double ColumnWidth
        {
            get => columnWidth;
            set { columnWidth = value; OnPropertyChanged(nameof(ColumnWidth)); }
        }

        internal void OnRowHeight(object sender, ExecutedRoutedEventArgs e)
        {
            RowHeight = ExcelLib.GetSelectionRowHeight();
            if (DialogService.ShowDialog(new RowHeightDialog { DataContext = this }, sender) == true && RowHeight >= 0)
            {
                ExcelLib.SetSelectionRowHeight(RowHeight);
            }
            e.Handled = true;
        }

        internal void CanSetRowHeight(object sender, CanExecuteRoutedEventArgs e) => Allow(e, ExcelLib.CanResizeRowColumn);

        internal void OnColumnWidth(object sender, ExecutedRoutedEventArgs e)
        {
            ColumnWidth = ExcelLib.GetSelectionColumnWidth();
            if (DialogService.ShowDialog(new ColumnSizeDialog { DataContext = this }, sender) == true && ColumnWidth >= 0)
            {
                ExcelLib.SetSelectionColumnWidth(ColumnWidth);
            }
            e.Handled = true;
        }

        internal void CanSetColumnWidth(object sender, CanExecuteRoutedEventArgs e) => Allow(e, ExcelLib.CanResizeRowColumn);

        /// <summary>
        /// The Format Cells dialog on the selection's format, at the page that the command names (the ribbon's More Borders:
        /// its Border page); its OK applies the format through the engine.
        /// </summary>
        internal void DoFormatCellsDialog(object sender, ExecutedRoutedEventArgs e)
        {
            ExcelLib.GetSelectionFormat(out Format format);
            DialogService.ShowDialog(int.TryParse(e.Parameter?.ToString(), out int page) ? new FormatCellsDialog(format, page) : new FormatCellsDialog(format), sender);
            e.Handled = true;
        }

        #region Names

        /// <summary>A new name for the selection (its reference), checked and added by the name dialog's model.</summary>
        internal void OnAddName(object sender, ExecutedRoutedEventArgs e)
        {
            var model = new NameDialogViewModel();
            DialogService.ShowDialog(new NameDialog { DataContext = model }, sender, _ => model.Apply());
            e.Handled = true;
        }

        internal void CanAddName(object sender, CanExecuteRoutedEventArgs e) => Allow(e, ExcelLib.CanAddName);

        internal void DoDefineNamesFromSelection(object sender, ExecutedRoutedEventArgs e)
        {
            DialogService.ShowDialog(new DefineNamesFromSelectionDialog(), sender);
            e.Handled = true;
        }

        /// <summary>Names come from the selection's edge cells, so a single cell has none to give.</summary>
        internal void CanDefineNamesFromSelection(object sender, CanExecuteRoutedEventArgs e) =>
            Allow(e, () => ExcelLib.CanAddName() && (ActiveRange.RowsCount > 1 || ActiveRange.ColumnsCount > 1));

        internal void OnNameManager(object sender, ExecutedRoutedEventArgs e)
        {
            DialogService.ShowDialog(new NamesManagerDialog { DataContext = new NameManagerDialogViewModel() }, sender);
            e.Handled = true;
        }

        internal void CanShowNameManager(object sender, CanExecuteRoutedEventArgs e) => Allow(e, () => true);

        #endregion

        #region Hyperlinks

        /// <summary>Inserts a hyperlink on the active cell, or edits the one it holds.</summary>
        internal void OnInsertHyperlink(object sender, ExecutedRoutedEventArgs e)
        {
            var model = new InsertHyperlinkViewModel();
            DialogService.ShowDialog(new InsertHyperlinkDialog { DataContext = model }, sender, _ => model.Apply());
            e.Handled = true;
        }

        internal void CanInsertHyperlink(object sender, CanExecuteRoutedEventArgs e) => Allow(e, () => ExcelLib.CanSetHyperlink() || ExcelLib.CanEditHyperlink());

        #endregion

        #region Data validation

        /// <summary>
        /// Edits the active cell's validation rule, or a new rule for the selection, in the data validation side bar;
        /// the side bar closes again after the change when it was not open before.
        /// </summary>
        internal void OnDataValidation(object sender, ExecutedRoutedEventArgs e)
        {
            EditDataValidation(DVAddType.None);
            e.Handled = true;
        }

        /// <summary>A drop-down list for the selection: a new list rule, edited in the side bar.</summary>
        internal void DoDropDown(object sender, ExecutedRoutedEventArgs e)
        {
            EditDataValidation(DVAddType.List);
            e.Handled = true;
        }

        private static void EditDataValidation(DVAddType addType)
        {
            var validations = ViewModelsFactory.DataValidationsSideBarViewModel;
            bool wasVisible = SideBarsService.IsSideBarVisible(DataValidationsSideBarName);
            SideBarsService.ShowSideBar(DataValidationsSideBarName, MiraLor.SideBarPosition.Right, validations);
            validations.IsVisible = true;
            if (addType == DVAddType.None && ExcelLib.GetDataValidation(ExcelLib.ActiveRange.ActiveCell, false) != null)
            {
                validations.EditActiveCellValidation(!wasVisible, wasVisible);
            }
            else
            {
                validations.DoAddNewDataValidation(addType == DVAddType.None ? DVAddType.Other : addType, wasVisible, !wasVisible);
            }
        }

        /// <summary>The resource name of the data validation side bar.</summary>
        internal const string DataValidationsSideBarName = "DataValidationsSideBar";

        internal void CanDoDataValidation(object sender, CanExecuteRoutedEventArgs e) => Allow(e, () => !ExcelLib.IsActiveSheetProtected() && ExcelLib.GetActiveSheetType() != ESheetType.stDrawing);

        #endregion

        #region Conditional formats

        /// <summary>A rule comparing the cells' values (the parameter names the comparison) with the format to show.</summary>
        internal void OnHighlightCellRulles(object sender, ExecutedRoutedEventArgs e) =>
            AddConditionalFormat(sender, e, EditConditionalRuleDialogViewModel.ForHighlightRule(e.Parameter as string), false);

        /// <summary>A rule on the top or bottom values or the average (the parameter names which).</summary>
        internal void OnTopBottomAverageRules(object sender, ExecutedRoutedEventArgs e) =>
            AddConditionalFormat(sender, e, EditConditionalRuleDialogViewModel.ForTopBottomRule(e.Parameter as string), false);

        /// <summary>A rule on a formula that is true for the cells to format.</summary>
        internal void OnCustomFormulaRules(object sender, ExecutedRoutedEventArgs e) =>
            AddConditionalFormat(sender, e, new EditConditionalRuleDialogViewModel(new ConditionalFormatData { RuleType = ECFRuleType.Rule_Expression, Format = new Format() }, true), true);

        private static void AddConditionalFormat(object sender, ExecutedRoutedEventArgs e, EditConditionalRuleDialogViewModel model, bool expression)
        {
            var dialog = expression ? (System.Windows.Window)new ExpressionConditionalFormatDialog { DataContext = model } : new HighlightCellRulesDialog { DataContext = model };
            model.SetupCommandBindings(dialog.CommandBindings);
            DialogService.ShowDialog(dialog, sender, _ => ExcelLib.AddConditionalFormat(model.CFData));
            e.Handled = true;
        }

        /// <summary>A data bar or a colour scale preset (the parameter names it) on the selection.</summary>
        internal void OnPredefinedDataBarCF(object sender, ExecutedRoutedEventArgs e) => Run(e, () => ExcelLib.AddPredefinedConditionalFormat(ECFRuleType.Rule_DataBar, e.Parameter as string));

        internal void OnPredefinedColorScaleCF(object sender, ExecutedRoutedEventArgs e) => Run(e, () => ExcelLib.AddPredefinedConditionalFormat(ECFRuleType.Rule_ColorScale, e.Parameter as string));

        internal void CanApplyConditionalFormat(object sender, CanExecuteRoutedEventArgs e) => Allow(e, ExcelLib.CanApplyConditionalFormat);

        internal void OnClearRulesFromSheet(object sender, ExecutedRoutedEventArgs e) => Run(e, () => ExcelLib.ClearConditionalFormats(false));

        internal void CanClearRulesFromSheet(object sender, CanExecuteRoutedEventArgs e) => Allow(e, () => ExcelLib.HasConditionalFormats(false));

        internal void OnClearRulesFromSelection(object sender, ExecutedRoutedEventArgs e) => Run(e, () => ExcelLib.ClearConditionalFormats(true));

        internal void CanClearRulesFromSelection(object sender, CanExecuteRoutedEventArgs e) => Allow(e, () => ExcelLib.HasConditionalFormats(true));

        /// <summary>The rules of the selection (or the sheet): the manager edits, adds and deletes them.</summary>
        internal void OnManageRules(object sender, ExecutedRoutedEventArgs e)
        {
            DialogService.ShowDialog(new ConditionalRulesManagerDialog { DataContext = new ConditionalRulesManagerDialogViewModel() }, sender);
            e.Handled = true;
        }

        #endregion

        #region Sort

        /// <summary>The sort dialog's levels (a column, what it sorts on and its order) sort the selection.</summary>
        internal void OnCustomSort(object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;
            if (!AskToExpandSelection(1))
                return;
            var model = new Sort.SortDialogViewModel();
            if (DialogService.ShowDialog(new Spreadsheet.Dialogs.SortDialog { DataContext = model }, sender) == true)
            {
                model.Apply();
            }
        }

        internal void CanCustomSort(object sender, CanExecuteRoutedEventArgs e) => Allow(e, ExcelLib.CanSort);

        #endregion
    }
}
