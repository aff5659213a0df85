using System;
using QuareFen.Wpf.Themes;

namespace QuareFen.Wpf.Controls.Themes
{
    /// <summary>
    /// The user's theme choices: the application's is kept in the theme storage, the documents' for the session.
    /// Without multiple themes the choice reads as Default.
    /// </summary>
    public class ThemesSettings : IThemesSettings
    {
        private readonly IApplicationThemeStorage themeStorage;
        private readonly IThemesSupport themesSupport;
        private ApplicationTheme documentTheme = ApplicationTheme.Unspecified;

        public ThemesSettings(IApplicationThemeStorage themeStorage, IThemesSupport themesSupport)
        {
            this.themeStorage = themeStorage;
            this.themesSupport = themesSupport;
        }

        public event EventHandler<EventArgs> ApplicationThemeChanged
        {
            add => themeStorage.ApplicationThemeChanged += value;
            remove => themeStorage.ApplicationThemeChanged -= value;
        }

        public event EventHandler<EventArgs> DocumentThemeChanged;

        public bool MultipleThemesSupportEnabled => themesSupport.MultipleThemesSupportEnabled;

        public UserPreferenceThemeMode UserPreferenceTheme
        {
            get => MultipleThemesSupportEnabled ? themeStorage.UserPreferenceTheme : UserPreferenceThemeMode.Default;
            set => themeStorage.UserPreferenceTheme = value;
        }

        public ApplicationTheme DocumentTheme
        {
            get => themesSupport.MultipleDocumentThemesSupportEnabled ? documentTheme : ApplicationTheme.Unspecified;
            set
            {
                if (documentTheme != value)
                {
                    documentTheme = value;
                    DocumentThemeChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }
    }
}
