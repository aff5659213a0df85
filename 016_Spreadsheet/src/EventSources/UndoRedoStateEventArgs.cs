/*
 * Event arguments telling whether undo and redo are available; both flags start false and are set
 * after construction.
 */
using System;

namespace Spreadsheet.EventSources
{
    class UndoRedoStateEventArgs : EventArgs
    {
        public bool CanUndo { get; set; }

        public bool CanRedo { get; set; }

        public UndoRedoStateEventArgs()
            : base()
        {

        }
    }
}
