/*
 * Single-element editor whose constructor accepts only path layouts, with no behaviour of its own.
 */
using PDF;

namespace PDF.Controls.Editing
{
    public class PathEditor : SingleElementEditor
    {
        internal PathEditor(PageEditorView view, PathLayout path) : base(view, path)
        {
        }
    }
}
