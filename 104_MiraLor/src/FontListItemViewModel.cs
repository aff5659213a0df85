using MiraLor.Controls.SideBars.ThemesSideBar;

namespace MiraLor
{
    /// <summary>
    /// A font as a font list shows it: its name, what kind of entry it is, its script and the list it belongs to.
    /// </summary>
    public class FontListItemViewModel
    {
        public enum EFontListItemType
        {
            RegularFont,
        }

        public enum EFontListItemCollection
        {
            RegularFonts,
        }

        public FontListItemViewModel(string fontName, EFontListItemType type, FontScriptType scriptType, EFontListItemCollection collection)
        {
            FontName = fontName;
            Type = type;
            ScriptType = scriptType;
            Collection = collection;
        }

        public string FontName { get; }

        public EFontListItemType Type { get; }

        public FontScriptType ScriptType { get; }

        public EFontListItemCollection Collection { get; }

        public override string ToString() => FontName;
    }
}
