/*
 * Event arguments with a public TableSelection field that the empty constructor leaves for callers
 * to assign.
 */
using ExcelLibInterop;
using System;

namespace Spreadsheet.EventSources
{

    public class SelectionWillChangeEventArgs : EventArgs
    {
        public TableSelection Selection;
        public SelectionWillChangeEventArgs()
        {

        }
    }
}
