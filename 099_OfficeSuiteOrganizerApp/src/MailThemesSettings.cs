/*
 * Theme settings with no behavior of their own; storage and theme support pass straight to
 * ThemesSettings.
 */
using QuareFen.Wpf.Controls.Themes;

namespace OfficeSuite.Organizer.App;

class MailThemesSettings : ThemesSettings
{
    public MailThemesSettings(IApplicationThemeStorage themeStorage, IThemesSupport themesSupport) : base(themeStorage, themesSupport)
    {
    }
}
