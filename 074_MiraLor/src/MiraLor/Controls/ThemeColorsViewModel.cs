using System.Collections.Generic;

namespace MiraLor.Controls;

/// <summary>
/// The colour picker's palettes for the open document: the header row of theme colours, the main grid of their
/// shades and the fixed standard colours. A document's theme replaces the first two; until then they hold the
/// default palette.
/// </summary>
public class ThemeColorsViewModel : ViewModelBase
{
    private IEnumerable<ColorItem> headerPaletteColors = DefaultColorPaletteItems.HeaderPaletteItems;
    private IEnumerable<ColorItem> mainPaletteColors = DefaultColorPaletteItems.MainPaletteItems;

    public IEnumerable<ColorItem> HeaderPaletteColors
    {
        get => headerPaletteColors;
        set => SetProperty(ref headerPaletteColors, value);
    }

    public IEnumerable<ColorItem> MainPaletteColors
    {
        get => mainPaletteColors;
        set => SetProperty(ref mainPaletteColors, value);
    }

    public IEnumerable<ColorItem> StandardPaletteItems => DefaultColorPaletteItems.StandardPaletteItems;

    /// <summary>Where a colour stands in the header palette, or -1 where it is not there (or is null).</summary>
    public int IndexOfHeaderPaletteColor(ColorItem item) => IndexOf(HeaderPaletteColors, item);

    /// <summary>Where a colour stands in the main palette, or -1.</summary>
    public int IndexOfMainPaletteColor(ColorItem item) => IndexOf(MainPaletteColors, item);

    /// <summary>Where a colour stands in the standard palette, or -1.</summary>
    public int IndexOfStandardPaletteColor(ColorItem item) => IndexOf(StandardPaletteItems, item);

    private static int IndexOf(IEnumerable<ColorItem> colors, ColorItem item)
    {
        int index = 0;
        foreach (var color in colors)
        {
            if (color.Equals(item))
                return index;
            index++;
        }
        return -1;
    }
}
