using MiraLor.Controls.SideBars.ThemesSideBar;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;

namespace MiraLor
{
    /// <summary>
    /// The fonts installed on this machine, by name, as the font lists show them.
    /// </summary>
    public static class RegularFontsViewModel
    {
        private static List<FontListItemViewModel> regularFonts;

        public static IEnumerable<FontListItemViewModel> RegularFonts =>
            regularFonts ??= Fonts.SystemFontFamilies
                .Select(family => family.Source)
                .Distinct()
                .OrderBy(name => name)
                .Select(name => new FontListItemViewModel(name, FontListItemViewModel.EFontListItemType.RegularFont, FontScriptType.Latin, FontListItemViewModel.EFontListItemCollection.RegularFonts))
                .ToList();
    }
}
