/*
 * Renders a preview bitmap of an ink brush preset for a binding; ConvertBack leaves the source
 * unchanged.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using DocumentLibrary;
using QuareFen.Wpf.Utils;
using MiraLor.Utils;

namespace MiraLor.Controls;

internal class BrushPresetToImageConverter : IValueConverter
{
    /// <summary>
    /// The size scales by the DPI factor, which is read once when the type is initialized. For
    /// example, a factor of 1.5 gives 475 by 72, because the int cast truncates 475.5.
    /// </summary>
    private static readonly int INK_PREVIEW_WIDTH = (int)(317 * UIHelper.GetCurrentDPIScaleFactor());
    private static readonly int INK_PREVIEW_HEIGHT = (int)(48 * UIHelper.GetCurrentDPIScaleFactor());

    public object? Convert(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
    {
        // Any value that is not a PresetBrush, including null, falls back to a black pen of width
        // 8 so that a preview is still drawn.
        var preset = value as PresetBrush ?? new PresetBrush(InkBrushType.Pen, Colors.Black, 8, false);

        return ShapeEditingExtensions.Draw((ptr, _, w, h) =>
        {
            MsDrawSmoothPathUtils.createInkBrushPreview(
                ptr,
                w, h,
                preset.Type,
                preset.Width,
                ToLibraryColor(preset.Color));
        },
        new Size(INK_PREVIEW_WIDTH, INK_PREVIEW_HEIGHT),
        null);
    }

    public object ConvertBack(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
    {
        return Binding.DoNothing;
    }

    /// <summary>
    /// This copies the WPF color's red, green, blue and alpha bytes into the library's color in
    /// that order.
    /// </summary>
    private static DocumentLibrary.Color ToLibraryColor(System.Windows.Media.Color mClr)
    {
        return new DocumentLibrary.Color(mClr.R, mClr.G, mClr.B, mClr.A);
    }
}
