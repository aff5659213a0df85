using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using DocumentLibrary;

namespace MiraLor.Utils;

/// <summary>The shapes galleries' icons (AllShapes), drawn by the engine's shape icon painter into a bitmap.</summary>
public static class ShapeIconPainterExtensions
{
    private const int IconSize = 32;

    public static ImageSource DrawAutoShape(this ShapeIconPainter painter, ShapeType type)
    {
        var bitmap = new WriteableBitmap(IconSize, IconSize, 96, 96, PixelFormats.Pbgra32, null);
        bitmap.Lock();
        painter.createShapeImageWin(type, bitmap.BackBuffer, IconSize, IconSize);
        bitmap.AddDirtyRect(new Int32Rect(0, 0, IconSize, IconSize));
        bitmap.Unlock();
        bitmap.Freeze();
        return bitmap;
    }
}
