/*
 * Event data with counts of the visible filtered rows and of all rows taking part in filtering.
 */
using System;

namespace Spreadsheet.EventSources
{
    public class FilterAppliedEventArgs : EventArgs
    {
        internal int VisibleFilteredRows { get; set; }
        internal int AllRowsForFiltering { get; set; }
    }
}
