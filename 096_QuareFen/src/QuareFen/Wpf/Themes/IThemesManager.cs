using System;

namespace QuareFen.Wpf.Themes
{
    /// <summary>
    /// The themes now applied, and the ways to change them.
    /// </summary>
    public interface IThemesManager : IApplicationThemesManager, IDocumentThemesManager, IUserPreferenceThemesManager
    {
    }

    /// <summary>
    /// The application's theme.
    /// </summary>
    public interface IApplicationThemesManager
    {
        ApplicationTheme ApplicationTheme { get; }

        event EventHandler<ApplicationThemeAppliedEventArgs> ApplicationThemeApplied;

        void ChangeApplicationTheme(ApplicationTheme newTheme);
    }

    /// <summary>
    /// The documents' theme.
    /// </summary>
    public interface IDocumentThemesManager
    {
        ApplicationTheme DocumentTheme { get; }

        event EventHandler<DocumentThemeAppliedEventArgs> DocumentThemeApplied;

        void ChangeDocumentTheme(ApplicationTheme newTheme);
    }

    /// <summary>
    /// The user's choice of theme, which decides the application's.
    /// </summary>
    public interface IUserPreferenceThemesManager
    {
        void ChangeUserPreferenceThemeMode(UserPreferenceThemeMode newTheme);
    }

    /// <summary>
    /// Where the user's theme choices are kept.
    /// </summary>
    public interface IThemesSettings
    {
        event EventHandler<EventArgs> ApplicationThemeChanged;

        event EventHandler<EventArgs> DocumentThemeChanged;

        UserPreferenceThemeMode UserPreferenceTheme { get; set; }

        ApplicationTheme DocumentTheme { get; set; }

        bool MultipleThemesSupportEnabled { get; }
    }

    /// <summary>
    /// An element's own theme dictionaries: reloaded when the application theme changes.
    /// </summary>
    public interface IThemeChangeHandler
    {
        void OnThemeChanged(System.Windows.FrameworkElement frameworkElement);
    }

    /// <summary>
    /// The application's theme dictionaries, reloaded by the themes manager.
    /// </summary>
    public interface IApplicationResources
    {
        void ReloadThemeResources(ApplicationTheme applicationTheme);

        void ReloadDocumentThemeResources(ApplicationTheme applicationTheme);

        void ReloadScopedThemeResources(System.Windows.FrameworkElement frameworkElement, ApplicationTheme applicationTheme,
            ThemedResourceDictionarySources themedScopedResourceDictionarySource);
    }
}
