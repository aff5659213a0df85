using System.Windows;
using System.Windows.Media;
using MiraLor.Utils;

namespace DocumentLibrary.Api.Utility;

/// <summary>
/// The ink editor's drawing in WPF's terms: an owner's ink drawn for the view's box into a bitmap, as the shapes are.
/// </summary>
public static class InkEditorExtensions
{
    /// <summary>The ink of the owner (a slide, a sheet) drawn for the view's box (viewport, in model units) at the given pixel size.</summary>
    public static ImageSource DrawInk(this InkEditor editor, int ownerIndex, Size pixelSize, Rect viewport, ImageSource cache)
    {
        return ShapesSheetEditorExtensions.Draw(pixelSize, viewport, cache, (pixels, width, height, matrix, info) => editor.drawInk(ownerIndex, pixels, width, height, matrix, false, true));
    }
}
