/*
 * Theme settings type for this application that passes its theme storage and theme-support objects
 * to the base unchanged.
 */
using QuareFen.Wpf.Controls.Themes;
using MiraLor.Themes;

namespace SynchronizerApp;

internal class SynchronizerThemesSettings : ThemesSettings {
    public SynchronizerThemesSettings(IApplicationThemeStorage themeStorage,
        IThemesSupport themesSupport) : base(themeStorage, themesSupport) {
    }
}
