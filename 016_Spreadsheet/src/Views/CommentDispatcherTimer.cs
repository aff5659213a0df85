using System;
using System.Windows.Threading;
using ExcelLibInterop;

namespace Spreadsheet.Views
{
    /// <summary>
    /// The delay before the sheet view shows the comment of the cell under the mouse, or hides the open one (Cell is
    /// null). Handled is set once the tick, or a direct call in its place, has been dealt with; starting the timer
    /// again makes it pending once more.
    /// </summary>
    internal class CommentDispatcherTimer : DispatcherTimer
    {
        public CellAddress Cell { get; set; }

        public bool Handled { get; set; }

        public new void Start()
        {
            Handled = false;
            base.Start();
        }

        /// <summary>
        /// True while the timer is pending for the given cell (or, for null, pending to hide).
        /// </summary>
        public bool IsActiveFor(CellAddress cell)
        {
            if (!IsEnabled || Handled)
            {
                return false;
            }

            return cell == null ? Cell == null : Cell != null && Cell.Row == cell.Row && Cell.Col == cell.Col;
        }

        /// <summary>
        /// Stops the timer and forgets its cell, so no pending show or hide is carried out.
        /// </summary>
        public void Clear()
        {
            Stop();
            Cell = null;
            Handled = true;
        }
    }
}
