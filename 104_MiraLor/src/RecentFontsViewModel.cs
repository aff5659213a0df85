using System.Collections.ObjectModel;
using System.Linq;

namespace MiraLor
{
    /// <summary>
    /// The fonts used last, newest first, that the font lists show before the regular fonts.
    /// </summary>
    public static class RecentFontsViewModel
    {
        public static ObservableCollection<FontListItemViewModel> RecentFonts { get; } = new ObservableCollection<FontListItemViewModel>();

        public static void AddFontToRecent(FontListItemViewModel font)
        {
            FontListItemViewModel existing = RecentFonts.FirstOrDefault(f => f.FontName == font.FontName);
            if (existing != null)
                RecentFonts.Remove(existing);
            RecentFonts.Insert(0, font);
        }
    }
}
