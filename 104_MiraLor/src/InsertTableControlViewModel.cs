/*
 * Holds the requested table size for the insert-table control, together with upper limits and
 * optional caller-supplied validators that ValidateInput consults after its own 1..Max range
 * check. The counts are doubles that start at 1, and every assignment raises a change
 * notification, even when the value is unchanged.
 */
using System;
using System.Windows.Controls;

namespace MiraLor
{
    public class InsertTableControlViewModel : ViewModelBase
    {
        public static readonly string NumberColumnsProperty = "NumberColumns";
        public static readonly string NumberRowsProperty = "NumberRows";

        private double _numberColumns;
        private double _numberRows;

        /// <summary>
        /// Defaults are 63 columns and 1000 rows; callers may change them before validation.
        /// </summary>
        public int MaxColumns { get; set; } = 63;
        public int MaxRows { get; set; } = 1000; // default

        public InsertTableControlViewModel()
        {
            NumberColumns = 1;
            NumberRows = 1;
        }

        public double NumberColumns
        {
            get { return _numberColumns; }
            set
            {
                _numberColumns = value;
                NotifyPropertyChanged(NumberColumnsProperty);
            }
        }

        public double NumberRows
        {
            get { return _numberRows; }
            set
            {
                _numberRows = value;
                NotifyPropertyChanged(NumberRowsProperty);
            }
        }

        /// <summary>
        /// Each validator receives the count as an int and returns an error message, or null when
        /// the value is acceptable.
        /// </summary>
        public Func<int, string> NumRowsValidator { get; set; }
        public Func<int, string> NumColumnsValidator { get; set; }

    }
}
