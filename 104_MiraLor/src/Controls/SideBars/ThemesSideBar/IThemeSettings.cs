/*
 * Persisted theme sidebar settings for custom themes and for saved color and font sets. In each
 * saved-set pair, the KeyName attributes keep the obsolete byte-array property on the original
 * key. The string replacement sits on a key ending in 2, so the two kinds of stored value never
 * share a key.
 */
using System;
using QuareFen.Configuration.LocalStorageSettings;

namespace MiraLor.Controls.SideBars.ThemesSideBar
{
    [GenerateSettingsRepositoryExtensionMethods("ThemesSideBar.IThemeSettings")]
    public interface IThemeSettings : ISettings
    {
        string CustomThemes { get; set; }

        [KeyName("SavedThemeColorSets")]
        [Obsolete("This property is obsoleted, use SavedThemeColorSets")]
        byte[] ObsoleteSavedThemeColorSets { get; set; }

        [KeyName("SavedThemeColorSets2")]
        string SavedThemeColorSets { get; set; }

        [KeyName("SavedThemeFontsSets")]
        [Obsolete("This property is obsoleted, use SavedThemeFontsSets")]
        byte[] ObsoleteSavedThemeFontsSets { get; set; }

        [KeyName("SavedThemeFontsSets2")]
        string SavedThemeFontsSets { get; set; }
    }
}
