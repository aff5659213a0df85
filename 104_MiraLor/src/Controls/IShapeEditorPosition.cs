using System.Windows;
using System.Windows.Controls;

namespace MiraLor.Controls
{
    /// <summary>
    /// Maps a point on the shape editor to text, for touch input.
    /// </summary>
    public interface IShapeEditorPosition
    {
        /// <summary>
        /// Get a position corresponding to a position relative to the editor.
        /// </summary>
        Rect InlinePositionForPoint(Point positionRelativeToEditor, out int textPosition);
    }
}
