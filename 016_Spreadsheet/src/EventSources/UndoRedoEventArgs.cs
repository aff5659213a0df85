/*
 * Event arguments carrying a single IsUndo flag, which defaults to false.
 */
namespace Spreadsheet.EventSources
{
    using System;

    internal class UndoRedoEventArgs : EventArgs
    {
        public bool IsUndo { get; set; }
    }
}
