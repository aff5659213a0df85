using System.Windows.Input;
using ExcelLibInterop;
using Spreadsheet.Dialogs;
using Spreadsheet.Services;
using Spreadsheet.ViewModels.Dialogs;
using Spreadsheet.ViewModels.SideBars.PivotTables;

namespace Spreadsheet.ViewModels.SideBars
{
    /// <summary>
    /// The pivot-table sidebar's model (the selected pivot table's fields and options) and the pivot commands, which act on
    /// the pivot table under the active cell and the field (or item, or value) that the active cell shows; the
    /// SelectionViewModel holds it and ViewModelsFactory hands it on. The engine rebuilds a pivot table as a long
    /// operation, reported to the document (its progress and end).
    /// </summary>
    public class PivotTableSideBarViewModel
    {
        private FieldsViewModel pivotFields;

        /// <summary>
        /// The selected pivot table's fields in the side bar's areas, which the field filter reads; made on first use,
        /// as its areas' icons are the view's resources.
        /// </summary>
        public FieldsViewModel PivotFields => pivotFields ??= new FieldsViewModel();

        private PivotOptionsViewModel pivotOptions;
        private PivotStyleViewModel pivotStyle;

        /// <summary>The selected pivot table's name, source range and options, which the side bar edits.</summary>
        public PivotOptionsViewModel PivotOptions => pivotOptions ??= new PivotOptionsViewModel();

        /// <summary>The selected pivot table's style, headers, banding, subtotals and grand totals, which the side bar edits.</summary>
        public PivotStyleViewModel PivotStyle => pivotStyle ??= new PivotStyleViewModel();

        /// <summary>The text typed in the side bar's name box, staged until the box loses focus and it becomes the name.</summary>
        public string CurrentlyModifiedName { get; set; }

        /// <summary>The side bar reads the selected pivot table's fields, options and style from the engine.</summary>
        internal void UpdateFromModel()
        {
            PivotFields.UpdateFromModel();
            PivotOptions.UpdateFromModel(ExcelLib.GetSelectedPivotTableData(), ExcelLib.GetSelectedPivotTableOptions());
            PivotStyle.UpdateFromModel(ExcelLib.GetSelectedPivotStyleData(), ExcelLib.GetSelectedPivotGrandTotalData(), ExcelLib.GetSelectedPivotSubtotalData());
        }

        /// <summary>The pivot table is rebuilt from the side bar's fields (a field dropped outside of them is gone).</summary>
        public void ApplyChanges() => PivotFields.ApplyChanges();
        /// <summary>The engine's long operations report to the workbook's document view model.</summary>
        private static AsyncTaskCallback Document => ViewModelsFactory.DocumentViewModel;

        private static void Allow(CanExecuteRoutedEventArgs e, System.Func<bool> engineAllows)
        {
            if (ViewModelsFactory.DocumentViewModelOrNull?.CanModifyDocument == true && engineAllows())
            {
                e.CanExecute = true;
            }
        }

        private static void Run(ExecutedRoutedEventArgs e, System.Action engineCall)
        {
            engineCall();
            e.Handled = true;
        }

        /// <summary>
        /// The value field under the active cell, among the selected pivot table's value fields as the side bar's
        /// layout reads them from the engine; null when the active cell shows none.
        /// </summary>
        private AxisField ActiveValueField()
        {
            PivotFields.UpdateFromModel();
            int index = ExcelLib.GetActivePivotValueFieldIndex();
            var values = PivotFields.ValuesViewModel.ActualFields;
            return index >= 0 && index < values.Count ? values[index] : null;
        }

        /// <summary>The value field under the active cell is summarized by the given function; the pivot table is rebuilt.</summary>
        internal void SumbarizePivotValueFieldBy(object sender, ExecutedRoutedEventArgs e, SubtotalType subtotal)
        {
            AxisField field = ActiveValueField();
            if (field != null)
            {
                field.SubtotalKind = subtotal;
                PivotFields.ApplyChanges();
            }
            e.Handled = true;
        }

        internal void CanSumbarizePivotValueFieldBySum(object sender, CanExecuteRoutedEventArgs e) => Allow(e, ExcelLib.IsActiveCellInPivotValueField);

        /// <summary>The value field's settings dialog: its name, its summary function and its number format.</summary>
        internal void MoreSummarizingOptions(object sender, ExecutedRoutedEventArgs e)
        {
            AxisField field = ActiveValueField();
            if (field != null)
            {
                var model = new PivotValueFieldSettingsDialogViewModel(field, new System.Collections.ObjectModel.ObservableCollection<AxisField>(PivotFields.ValuesViewModel.ActualFields));
                if (DialogService.ShowDialog(new PivotValueFieldSettingsDialog { DataContext = model }, sender) == true)
                {
                    PivotFields.ApplyChanges();
                }
            }
            e.Handled = true;
        }

        internal void ClearPivotTable(object sender, ExecutedRoutedEventArgs e) => Run(e, () => ExcelLib.ClearSelectedPivotTable(Document));

        internal void CanClearPivotTable(object sender, CanExecuteRoutedEventArgs e) => Allow(e, ExcelLib.IsActiveCellInPivotTable);

        internal void RemoveSelectedPivotField(object sender, ExecutedRoutedEventArgs e) => Run(e, () => ExcelLib.RemoveActivePivotField(Document));

        internal void CanRemoveSelectedPivotField(object sender, CanExecuteRoutedEventArgs e) => Allow(e, () => ExcelLib.GetActivePivotFieldIndex() >= 0);

        /// <summary>A value field's settings; a row, column or filter field has its own in the side bar.</summary>
        internal void SelectedPivotFieldSettings(object sender, ExecutedRoutedEventArgs e)
        {
            if (ExcelLib.IsActiveCellInPivotValueField())
                MoreSummarizingOptions(sender, e);
            else
                ExcelApp.ExcelCommands.ShowPivotTableSidebar.Execute(null, sender as System.Windows.IInputElement);
            e.Handled = true;
        }

        internal void CanChangeSelectePivotFieldSettings(object sender, CanExecuteRoutedEventArgs e) =>
            Allow(e, () => ExcelLib.IsActiveCellInPivotValueField() || ExcelLib.GetActivePivotFieldIndex() >= 0);

        internal void RefreshSelectedPivotTable(object sender, ExecutedRoutedEventArgs e) => Run(e, () => ExcelLib.RefreshSelectedPivotTable(Document));

        internal void CanRefreshSelectedPivotTable(object sender, CanExecuteRoutedEventArgs e) => Allow(e, ExcelLib.IsActiveCellInPivotTable);

        internal void RefreshAllPivotCaches(object sender, ExecutedRoutedEventArgs e) => Run(e, () => ExcelLib.RefreshAllPivotTables(Document));

        internal void CanRefreshAllPivotDataSources(object sender, CanExecuteRoutedEventArgs e) => Allow(e, ExcelLib.HasPivotTables);

        /// <summary>The date (or number) field under the active cell is grouped by the parts the group dialog picks.</summary>
        internal void CreatePivotDateGrouping(object sender, ExecutedRoutedEventArgs e)
        {
            var options = new PivotDateGroupOptions();
            ExcelLib.GetActivePivotFieldGroupOptions(options);
            var model = new PivotFieldGroupDialogViewModel(options);
            if (DialogService.ShowDialog(new PivotFieldGroupDialog { DataContext = model }, sender) == true)
            {
                ExcelLib.GroupActivePivotField(model.Result, Document);
            }
            e.Handled = true;
        }

        internal void CanCreatePivotDateGrouping(object sender, CanExecuteRoutedEventArgs e) => Allow(e, ExcelLib.CanGroupActivePivotField);

        internal void UngroupPivotField(object sender, ExecutedRoutedEventArgs e) => Run(e, () => ExcelLib.UngroupActivePivotField(Document));

        internal void CanUngroupPivotField(object sender, CanExecuteRoutedEventArgs e) => Allow(e, ExcelLib.IsActivePivotFieldGrouped);

        /// <summary>Sorts the field under the active cell by its labels, or by the value under the active cell.</summary>
        private static void Sort(ExecutedRoutedEventArgs e, PivotSortType sortType)
        {
            var options = new PivotSortOptions
            {
                PivotField = ExcelLib.GetActivePivotFieldIndex(),
                DataField = ExcelLib.IsActiveCellInPivotValueField() ? ExcelLib.GetActivePivotValueFieldIndex() : -1,
                SortType = sortType
            };
            Run(e, () => ExcelLib.SortSelectedPivotTable(options, Document));
        }

        internal void SortPivotFieldAscending(object sender, ExecutedRoutedEventArgs e) => Sort(e, PivotSortType.SortAscending);

        internal void SortPivotFieldDescending(object sender, ExecutedRoutedEventArgs e) => Sort(e, PivotSortType.SortDescending);

        internal void CanSortPivotTable(object sender, CanExecuteRoutedEventArgs e) =>
            Allow(e, () => ExcelLib.CanSortSelectedPivotTableField(ExcelLib.GetActivePivotFieldIndex()));

        internal void ExpandPivotField(object sender, ExecutedRoutedEventArgs e) => Run(e, () => ExcelLib.SetActivePivotItemExpanded(true, false, Document));

        internal void CollapsePivotField(object sender, ExecutedRoutedEventArgs e) => Run(e, () => ExcelLib.SetActivePivotItemExpanded(false, false, Document));

        internal void ExpandEntirePivotField(object sender, ExecutedRoutedEventArgs e) => Run(e, () => ExcelLib.SetActivePivotItemExpanded(true, true, Document));

        internal void CollapseEntirePivotField(object sender, ExecutedRoutedEventArgs e) => Run(e, () => ExcelLib.SetActivePivotItemExpanded(false, true, Document));

        internal void CanExpandCollapsePivotField(object sender, CanExecuteRoutedEventArgs e) => Allow(e, ExcelLib.CanExpandCollapseActivePivotItem);

        /// <summary>The pivot table's +/- buttons beside its items show or hide.</summary>
        internal void TogglePlusMinusPivotExpandButtons(object sender, ExecutedRoutedEventArgs e) => Run(e, () => ExcelLib.TogglePivotExpandButtons(Document));

        internal void CanTogglePlusMinusExpandPivotButtons(object sender, CanExecuteRoutedEventArgs e) => Allow(e, ExcelLib.IsActiveCellInPivotTable);
    }
}
