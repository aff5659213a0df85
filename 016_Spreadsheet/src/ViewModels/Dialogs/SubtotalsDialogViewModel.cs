using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using ExcelLibInterop;
using MiraLor;

namespace Spreadsheet.ViewModels.Dialogs
{
    /// <summary>
    /// The subtotal dialog's model: at each change in the column chosen, the function chosen over the columns checked
    /// (by their headings in the selection's first row), replacing the subtotals there, with a page break between groups
    /// and the totals below the data, as chosen; Remove All takes the subtotals away.
    /// </summary>
    public class SubtotalsDialogViewModel : INotifyPropertyChanged
    {
        public SubtotalsDialogViewModel()
        {
            int columns = ExcelLib.ActiveRange.ColumnsCount;
            Columns = Enumerable.Range(0, columns).Select(i => ExcelLib.GetSortHeading(i, true, false)).ToList();
            TotalColumns = Columns.Select(name => new SubtotalColumn { Name = name }).ToList();
            if (TotalColumns.Count > 0)
                TotalColumns[TotalColumns.Count - 1].IsChecked = true;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>The selection's columns, by their headings.</summary>
        public List<string> Columns { get; }

        /// <summary>The column at each change of which a subtotal goes.</summary>
        public int GroupByColumn { get; set; }

        public List<SubtotalType> Functions { get; } = new List<SubtotalType> { SubtotalType.xlSum, SubtotalType.xlCount, SubtotalType.xlAverage, SubtotalType.xlMax, SubtotalType.xlMin, SubtotalType.xlProduct, SubtotalType.xlCountNums };

        public SubtotalType Function { get; set; } = SubtotalType.xlSum;

        /// <summary>The columns that the subtotals total.</summary>
        public List<SubtotalColumn> TotalColumns { get; }

        public bool ReplaceCurrent { get; set; } = true;

        public bool PageBreakBetweenGroups { get; set; }

        public bool SummaryBelowData { get; set; } = true;

        /// <summary>The subtotals of the selection's data go away (the dialog's Remove All button).</summary>
        public ICommand RemoveAllCommand => new DelegateCommand(_ => ExcelLib.RemoveSubtotals());

        internal void Apply()
        {
            var columns = TotalColumns.Select((column, index) => column.IsChecked ? index : -1).Where(index => index >= 0).ToList();
            if (columns.Count > 0)
            {
                ExcelLib.AddSubtotals(GroupByColumn, Function, columns, ReplaceCurrent, PageBreakBetweenGroups, SummaryBelowData);
            }
        }

        /// <summary>A column that a subtotal may total.</summary>
        public class SubtotalColumn
        {
            public string Name { get; set; }

            public bool IsChecked { get; set; }
        }
    }
}
