using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace MiraLor
{
    /// <summary>
    /// A range of Unicode code points that the Insert Symbol dialog offers as one set.
    /// </summary>
    public class UnicodeSetItem
    {
        public UnicodeSetItem(string name, int setStart, int setEnd)
        {
            Name = name;
            SetStart = setStart;
            SetEnd = setEnd;
        }

        public string Name { get; }

        public int SetStart { get; }

        public int SetEnd { get; }

        public override string ToString() => Name;
    }

    /// <summary>
    /// The Unicode sets of the Insert Symbol dialog and the code points that the current font has glyphs for.
    /// </summary>
    public class UnicodeSets
    {
        public List<UnicodeSetItem> UnicodeSetItems { get; } = new List<UnicodeSetItem>
        {
            new UnicodeSetItem("Basic Latin", 0x0020, 0x007F),
            new UnicodeSetItem("Latin-1 Supplement", 0x0080, 0x00FF),
            new UnicodeSetItem("Latin Extended-A", 0x0100, 0x017F),
            new UnicodeSetItem("Latin Extended-B", 0x0180, 0x024F),
            new UnicodeSetItem("Greek and Coptic", 0x0370, 0x03FF),
            new UnicodeSetItem("Cyrillic", 0x0400, 0x04FF),
            new UnicodeSetItem("General Punctuation", 0x2000, 0x206F),
            new UnicodeSetItem("Currency Symbols", 0x20A0, 0x20CF),
            new UnicodeSetItem("Letterlike Symbols", 0x2100, 0x214F),
            new UnicodeSetItem("Arrows", 0x2190, 0x21FF),
            new UnicodeSetItem("Mathematical Operators", 0x2200, 0x22FF),
            new UnicodeSetItem("Box Drawing", 0x2500, 0x257F),
            new UnicodeSetItem("Geometric Shapes", 0x25A0, 0x25FF),
            new UnicodeSetItem("Miscellaneous Symbols", 0x2600, 0x26FF),
            new UnicodeSetItem("Private Use Area", 0xE000, 0xF8FF),
        };

        public HashSet<int> GliphKeys { get; private set; } = new HashSet<int>();

        /// <summary>
        /// Takes the code points that the font maps to glyphs; a font that cannot be read leaves none.
        /// </summary>
        public void SetFont(string fontName)
        {
            var typeface = new Typeface(new FontFamily(fontName), FontStyles.Normal, FontWeights.Normal, FontStretches.Normal);
            GliphKeys = typeface.TryGetGlyphTypeface(out GlyphTypeface glyphTypeface)
                ? new HashSet<int>(glyphTypeface.CharacterToGlyphMap.Keys)
                : new HashSet<int>();
        }

        /// <summary>
        /// The symbol's set and code point, e.g. "Basic Latin: U+0041".
        /// </summary>
        public string GetSymbolName(int symbol)
        {
            var set = UnicodeSetItems.FirstOrDefault(item => item.SetStart <= symbol && item.SetEnd >= symbol);
            return set == null ? $"U+{symbol:X4}" : $"{set.Name}: U+{symbol:X4}";
        }
    }
}
