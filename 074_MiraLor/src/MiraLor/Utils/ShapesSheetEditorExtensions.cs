using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using DocumentLibrary;
using Microsoft.Win32;

namespace MiraLor.Utils;

/// <summary>
/// The shape editor's jobs in WPF's terms, on the engine's members: the selection's ids and handles, the selected
/// shapes and the crop drawn into a bitmap for the view's box, saving the selection or the original picture to a file
/// the user picks, and a picture set as the selected shape's fill.
/// </summary>
public static class ShapesSheetEditorExtensions
{
    public static IEnumerable<ShapeIdType> GetSelectedShapeIds(this ShapesSheetEditor editor)
    {
        return editor.getSelectedShapeIDs().ToList();
    }

    public static IEnumerable<PointF> GetAdjustmentHandles(this ShapesSheetEditor editor)
    {
        return editor.getSelectedShapeAdjustmentHandles().ToList();
    }

    public static IEnumerable<PointF> GetTextAdjustmentHandles(this ShapesSheetEditor editor)
    {
        return editor.getSelectedShapeTextWarpAdjHandles().ToList();
    }

    /// <summary>The selected shapes drawn for the view's box (viewport, in the sheet's units) at the given pixel size.</summary>
    public static ImageSource DrawShapes(this ShapesSheetEditor editor, Size pixelSize, Rect viewport, bool canDraw3D, ImageSource cache)
    {
        return Draw(pixelSize, viewport, cache, (pixels, width, height, matrix, info) => editor.drawSelectedShapes(pixels, width, height, matrix, info, canDraw3D));
    }

    /// <summary>The shape being inserted drawn for the view's box at the given pixel size.</summary>
    public static ImageSource DrawInsertedShape(this ShapesSheetEditor editor, Size pixelSize, Rect viewport, bool drawShapeEffects, ImageSource cache)
    {
        return Draw(pixelSize, viewport, cache, (pixels, width, height, matrix, info) => editor.drawInsertedShape(pixels, width, height, matrix, info, drawShapeEffects));
    }

    /// <summary>The selected picture's crop drawn for the view's box at the given pixel size.</summary>
    public static ImageSource DrawCrop(this ShapesSheetEditor editor, Size pixelSize, Rect viewport, ImageSource cache)
    {
        return Draw(pixelSize, viewport, cache, (pixels, width, height, matrix, info) => editor.drawSelectedShapeCrop(pixels, width, height, matrix, info));
    }

    /// <summary>Saves the selected shapes as a PNG picture where the user picks.</summary>
    public static void SaveAsPicture(this ShapesSheetEditor editor)
    {
        var dialog = new SaveFileDialog { Filter = "PNG (*.png)|*.png", DefaultExt = ".png" };
        if (dialog.ShowDialog() != true)
        {
            return;
        }

        using SkBitmapWrapper picture = editor.drawSelectedShapesAsPicture(1f);
        if (BitmapInteropUtils.DrawSkBitmapWrapper(picture) is BitmapSource bitmap)
        {
            ResourceImageExtensions.SaveAsPicture(bitmap, dialog.FileName);
        }
    }

    /// <summary>Saves the selected picture as it was inserted, in its own format, where the user picks.</summary>
    public static void SaveOriginalPicture(this ShapesSheetEditor editor)
    {
        string extension = editor.getOriginalPictureFileExtension();
        var dialog = new SaveFileDialog { Filter = $"*.{extension}|*.{extension}", DefaultExt = "." + extension };
        if (dialog.ShowDialog() == true)
        {
            editor.saveOriginalPicture(dialog.FileName);
        }
    }

    /// <summary>Fills the selected shape with the picture of the file (its type from the file's name where none is given).</summary>
    public static void AddPictureInSelectedShape(this ShapesSheetEditor editor, string imagePath, string mime)
    {
        mime ??= ClipboardPictureUtils.GetMimeForFile(imagePath);
        if (mime == null)
        {
            return;
        }

        byte[] data = File.ReadAllBytes(imagePath);
        editor.getShapeEditor().setPictureFill(data, (uint)data.Length, mime, FillType.FILL_PICTURE);
    }

    internal static ImageSource Draw(Size pixelSize, Rect viewport, ImageSource cache, Action<IntPtr, int, int, Matrix3, DisplayInfo> draw)
    {
        int width = (int)Math.Ceiling(pixelSize.Width);
        int height = (int)Math.Ceiling(pixelSize.Height);
        if (width <= 0 || height <= 0 || viewport.IsEmpty || viewport.Width <= 0 || viewport.Height <= 0)
        {
            return null;
        }

        var bitmap = cache is WriteableBitmap reused && reused.PixelWidth == width && reused.PixelHeight == height
            ? reused
            : new WriteableBitmap(width, height, 96, 96, PixelFormats.Pbgra32, null);
        bitmap.WritePixels(new Int32Rect(0, 0, width, height), new byte[width * height * 4], width * 4, 0);

        double scaleX = width / viewport.Width;
        double scaleY = height / viewport.Height;
        using var matrix = new Matrix3();
        matrix.setScaleTranslate((float)scaleX, (float)scaleY, (float)(-viewport.X * scaleX), (float)(-viewport.Y * scaleY));
        using DisplayInfo info = DisplayInfo.defaultScreenInfo();

        bitmap.Lock();
        draw(bitmap.BackBuffer, width, height, matrix, info);
        bitmap.AddDirtyRect(new Int32Rect(0, 0, width, height));
        bitmap.Unlock();
        return bitmap;
    }
}
