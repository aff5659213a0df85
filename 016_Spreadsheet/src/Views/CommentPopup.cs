using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Spreadsheet.Views
{
    /// <summary>
    /// The popup beside a cell that shows its note (a comment of the older kind, not a thread): the note's text in a
    /// read-only rich text box.
    /// </summary>
    internal class CommentPopup : Popup
    {
        public CommentPopup()
        {
            RTB = new RichTextBox { IsReadOnly = true, MaxWidth = 300, BorderThickness = new Thickness(1) };
            Child = RTB;
        }

        public RichTextBox RTB { get; }
    }
}
