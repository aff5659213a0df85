using Spreadsheet.ViewModels.SideBars.PivotTables;

namespace Spreadsheet.ViewModels.SideBars
{
    /// <summary>
    /// The pivot-table sidebar's model (the selected pivot table's fields and options, and the pivot commands); the SelectionViewModel holds it and ViewModelsFactory hands it on. Its members come with the callers that use them (PivotTableSidebarControl, CommandsDispatcher: left out).
    /// </summary>
    public class PivotTableSideBarViewModel
    {
        private FieldsViewModel pivotFields;

        /// <summary>
        /// The selected pivot table's fields in the side bar's areas, which the field filter reads; made on first use,
        /// as its areas' icons are the view's resources.
        /// </summary>
        public FieldsViewModel PivotFields => pivotFields ??= new FieldsViewModel();

        /// <summary>The pivot table is rebuilt from the side bar's fields (a field dropped outside of them is gone).</summary>
        public void ApplyChanges() => PivotFields.ApplyChanges();
    }
}
