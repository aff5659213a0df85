/*
 * Provides two read-only ColorItem sequences, one for main colors and one for header colors.
 */
using QuareFen.Wpf.Controls;
using System.Collections.Generic;

namespace MiraLor.ViewModels;

public interface IColorPaletteItemsProvider
{
    IEnumerable<ColorItem> ThemeFullMainColorSet { get; }
    IEnumerable<ColorItem> ThemeFullHeaderColorSet { get; }
}
