/*
 * Event data for a cell drag-and-drop: whether to commit, the drop selection type and the target
 * cell.
 */
using ExcelLibInterop;
using System;

namespace Spreadsheet.EventSources
{
    class CellsDragAndDropEventArgs : EventArgs
    {
        internal bool Commit { get; set; }
        internal DropSelectionType Type { get; set; }
        internal CellAddress dropCell { get; set; }
    }
}
