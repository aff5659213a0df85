using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Spreadsheet.Views
{
    /// <summary>
    /// A rich text box whose selection a finger can drag by its two edges: SelectionStartPosition and
    /// SelectionEndPosition are where the edges stand in the box (null when the box cannot place them), and MoveSelection
    /// moves one of them by a drag.
    /// </summary>
    public class RichTextBoxWithTap : RichTextBox
    {
        /// <summary>Whether the selection's touch handles show.</summary>
        public bool SelectionHandlesVisible { get; set; }

        public Point? SelectionStartPosition { get; private set; }

        public Point? SelectionEndPosition { get; private set; }

        /// <summary>Reads where the selection's edges now stand.</summary>
        public void UpdateSelectionPositions()
        {
            SelectionStartPosition = EdgePosition(Selection.Start, LogicalDirection.Forward);
            SelectionEndPosition = EdgePosition(Selection.End, LogicalDirection.Backward);
        }

        /// <summary>
        /// Moves the start or the end of the selection to the text under its edge moved by the drag; a completed drag
        /// hides the handles of an empty selection.
        /// </summary>
        public void MoveSelection(Vector direction, bool isStartEdge, bool textSelectionCompleted)
        {
            UpdateSelectionPositions();
            Point? edge = isStartEdge ? SelectionStartPosition : SelectionEndPosition;
            TextPointer moved = edge.HasValue ? GetPositionFromPoint(edge.Value + direction, true) : null;
            if (moved != null)
            {
                if (isStartEdge)
                {
                    Selection.Select(moved, Selection.End);
                }
                else
                {
                    Selection.Select(Selection.Start, moved);
                }
                UpdateSelectionPositions();
            }

            if (textSelectionCompleted)
            {
                SelectionHandlesVisible = !Selection.IsEmpty;
            }
        }

        private static Point? EdgePosition(TextPointer pointer, LogicalDirection direction)
        {
            Rect rect = pointer.GetCharacterRect(direction);
            return rect.IsEmpty ? (Point?)null : new Point(rect.Left, rect.Top + rect.Height / 2);
        }
    }
}
