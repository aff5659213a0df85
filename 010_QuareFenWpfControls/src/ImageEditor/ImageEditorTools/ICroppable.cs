/*
 * Exposes the read-only width, height and actual scale factor of a croppable surface.
 */
namespace QuareFen.Wpf.Controls.ImageEditor.ImageEditorTools;

public interface ICroppable
{
    double Width { get; }
    double Height { get; }
    double ActualScaleFactor { get; }
}
