/*
 * Four corner thumbs of the crop adorner, listed clockwise from top-left.
 */
namespace QuareFen.Wpf.Controls.ImageEditor.ImageEditorTools;

internal enum CropAdornerThumbType
{
    TopLeft,
    TopRight,
    BottomRight,
    BottomLeft
}
