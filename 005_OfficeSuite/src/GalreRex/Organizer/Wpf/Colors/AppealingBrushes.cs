/*
 * Turns the first twenty color strings of AppealingColors.ColorSet into shared, frozen
 * SolidColorBrush instances, and also hands out a fresh brush for AppealingColors.NextColor on
 * demand. The static constructor fills every fixed property once, before any member of the class
 * is first used. Each brush is parsed with BrushConverter, cast, and frozen, so no consumer can
 * change a shared instance.
 */
using System.Windows.Media;
using GalreRex.Organizer.Core.Colors;

namespace GalreRex.Organizer.Wpf.Colors;

public static class AppealingBrushes
{
    /// <summary>
    /// Each ColorNBrush holds the brush for ColorSet[N-1], so Color1Brush comes from index 0 and
    /// Color20Brush from index 19; all twenty are get-only and assigned only in the static
    /// constructor.
    /// </summary>
    public static SolidColorBrush Color1Brush { get; }
    public static SolidColorBrush Color2Brush { get; }
    public static SolidColorBrush Color3Brush { get; }
    public static SolidColorBrush Color4Brush { get; }
    public static SolidColorBrush Color5Brush { get; }
    public static SolidColorBrush Color6Brush { get; }
    public static SolidColorBrush Color7Brush { get; }
    public static SolidColorBrush Color8Brush { get; }
    public static SolidColorBrush Color9Brush { get; }
    public static SolidColorBrush Color10Brush { get; }
    public static SolidColorBrush Color11Brush { get; }
    public static SolidColorBrush Color12Brush { get; }
    public static SolidColorBrush Color13Brush { get; }
    public static SolidColorBrush Color14Brush { get; }
    public static SolidColorBrush Color15Brush { get; }
    public static SolidColorBrush Color16Brush { get; }
    public static SolidColorBrush Color17Brush { get; }
    public static SolidColorBrush Color18Brush { get; }
    public static SolidColorBrush Color19Brush { get; }
    public static SolidColorBrush Color20Brush { get; }

    /// <summary>
    /// If ColorSet has fewer than twenty entries, or an entry is not in a form BrushConverter can
    /// parse, this constructor throws. The class then fails with a TypeInitializationException on
    /// every later access, not just the first.
    /// </summary>
    static AppealingBrushes()
    {
        // ConvertFromString returns object, so the cast is needed; the string must describe a
        // solid color, or the cast to SolidColorBrush fails.
        Color1Brush = (SolidColorBrush)new BrushConverter().ConvertFromString(AppealingColors.ColorSet[0])!;
        // Freezing makes this static, shared brush immutable, so it can be read from any thread
        // and one consumer cannot change the color everyone else sees.
        Color1Brush.Freeze();
        Color2Brush = (SolidColorBrush)new BrushConverter().ConvertFromString(AppealingColors.ColorSet[1])!;
        Color2Brush.Freeze();
        Color3Brush = (SolidColorBrush)new BrushConverter().ConvertFromString(AppealingColors.ColorSet[2])!;
        Color3Brush.Freeze();
        Color4Brush = (SolidColorBrush)new BrushConverter().ConvertFromString(AppealingColors.ColorSet[3])!;
        Color4Brush.Freeze();
        Color5Brush = (SolidColorBrush)new BrushConverter().ConvertFromString(AppealingColors.ColorSet[4])!;
        Color5Brush.Freeze();
        Color6Brush = (SolidColorBrush)new BrushConverter().ConvertFromString(AppealingColors.ColorSet[5])!;
        Color6Brush.Freeze();
        Color7Brush = (SolidColorBrush)new BrushConverter().ConvertFromString(AppealingColors.ColorSet[6])!;
        Color7Brush.Freeze();
        Color8Brush = (SolidColorBrush)new BrushConverter().ConvertFromString(AppealingColors.ColorSet[7])!;
        Color8Brush.Freeze();
        Color9Brush = (SolidColorBrush)new BrushConverter().ConvertFromString(AppealingColors.ColorSet[8])!;
        Color9Brush.Freeze();
        Color10Brush = (SolidColorBrush)new BrushConverter().ConvertFromString(AppealingColors.ColorSet[9])!;
        Color10Brush.Freeze();
        Color11Brush = (SolidColorBrush)new BrushConverter().ConvertFromString(AppealingColors.ColorSet[10])!;
        Color11Brush.Freeze();
        Color12Brush = (SolidColorBrush)new BrushConverter().ConvertFromString(AppealingColors.ColorSet[11])!;
        Color12Brush.Freeze();
        Color13Brush = (SolidColorBrush)new BrushConverter().ConvertFromString(AppealingColors.ColorSet[12])!;
        Color13Brush.Freeze();
        Color14Brush = (SolidColorBrush)new BrushConverter().ConvertFromString(AppealingColors.ColorSet[13])!;
        Color14Brush.Freeze();
        Color15Brush = (SolidColorBrush)new BrushConverter().ConvertFromString(AppealingColors.ColorSet[14])!;
        Color15Brush.Freeze();
        Color16Brush = (SolidColorBrush)new BrushConverter().ConvertFromString(AppealingColors.ColorSet[15])!;
        Color16Brush.Freeze();
        Color17Brush = (SolidColorBrush)new BrushConverter().ConvertFromString(AppealingColors.ColorSet[16])!;
        Color17Brush.Freeze();
        Color18Brush = (SolidColorBrush)new BrushConverter().ConvertFromString(AppealingColors.ColorSet[17])!;
        Color18Brush.Freeze();
        Color19Brush = (SolidColorBrush)new BrushConverter().ConvertFromString(AppealingColors.ColorSet[18])!;
        Color19Brush.Freeze();
        Color20Brush = (SolidColorBrush)new BrushConverter().ConvertFromString(AppealingColors.ColorSet[19])!;
        Color20Brush.Freeze();
    }

    /// <summary>
    /// Unlike the fixed properties, this getter reads AppealingColors.NextColor on every access and
    /// allocates a new frozen brush each time. Two reads therefore return distinct objects even
    /// when their colors are equal, so callers that need the same brush twice should keep the first
    /// result.
    /// </summary>
    public static SolidColorBrush NextBrush
    {
        get
        {
            var brush = (SolidColorBrush)new BrushConverter().ConvertFromString(AppealingColors.NextColor)!;
            brush.Freeze();
            return brush;
        }
    }
}
