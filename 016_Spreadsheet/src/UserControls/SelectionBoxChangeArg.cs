using System.Windows;

namespace Spreadsheet.UserControls
{
    /// <summary>
    /// A drag of one of a text selection's touch handles: which edge (IsStartEdge), by how much (Direction), and whether
    /// the finger has lifted (TextSelectionCompleted).
    /// </summary>
    public class SelectionBoxChangeArg
    {
        public Vector Direction { get; set; }

        public bool IsStartEdge { get; set; }

        public bool TextSelectionCompleted { get; set; }
    }
}
