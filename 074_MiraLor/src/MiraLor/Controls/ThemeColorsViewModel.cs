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
}
