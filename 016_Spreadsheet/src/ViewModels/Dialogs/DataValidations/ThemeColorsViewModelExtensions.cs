/*
 * Finds where a color item sits in one of a theme's three palettes, returning -1 when the theme,
 * the list or the item is null or the item is not found. DVValueListItem uses these indices to
 * choose a contrasting text color.
 */
using System.Linq;
using QuareFen.Wpf.Controls;
using ColorItem = MiraLor.ColorItem;

namespace Spreadsheet.ViewModels.Dialogs.DataValidations;

public static class ThemeColorsViewModelExtensions
{
    public static int IndexOfColorItem(this System.Collections.Generic.IEnumerable<ColorItem> colors, ColorItem selectedItem)
    {
        if (selectedItem != null && colors != null)
        {
            // Matching calls the selected item's Equals on each entry and the first match wins, so
            // a color listed twice reports its lower index.
            var anonymous = colors.Select((item, index) => new { item, index })?.FirstOrDefault(x => selectedItem.Equals(x.item));
            return anonymous?.index ?? -1;
        }

        return -1;
    }

    public static int IndexOfHeaderPaletteColor(this MiraLor.Controls.ThemeColorsViewModel themeColors, ColorItem selectedItem)
    {
        if (themeColors == null)
            return -1;

        return IndexOfColorItem(themeColors.HeaderPaletteColors, selectedItem);
    }

    public static int IndexOfMainPaletteColor(this MiraLor.Controls.ThemeColorsViewModel themeColors, ColorItem selectedItem)
    {
        if (themeColors == null)
            return -1;

        return IndexOfColorItem(themeColors.MainPaletteColors, selectedItem);
    }

    public static int IndexOfStandardPaletteColor(this MiraLor.Controls.ThemeColorsViewModel themeColors, ColorItem selectedItem)
    {
        if (themeColors == null)
            return -1;

        return IndexOfColorItem(themeColors.StandardPaletteItems, selectedItem);
    }
}
