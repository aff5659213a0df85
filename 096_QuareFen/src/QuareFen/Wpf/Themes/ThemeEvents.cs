using System;

namespace QuareFen.Wpf.Themes
{
    public class ApplicationThemeAppliedEventArgs : EventArgs
    {
        public ApplicationThemeAppliedEventArgs(ApplicationTheme applicationTheme, UserPreferenceThemeMode userPreferenceThemeMode, ThemeChangeTrigger themeChangeSource)
        {
            ApplicationTheme = applicationTheme;
            UserPreferenceThemeMode = userPreferenceThemeMode;
            ThemeChangeSource = themeChangeSource;
        }

        public ApplicationTheme ApplicationTheme { get; }

        /// <summary>The user's choice that the applied theme was resolved from.</summary>
        public UserPreferenceThemeMode UserPreferenceThemeMode { get; }

        public ThemeChangeTrigger ThemeChangeSource { get; }
    }

    public class DocumentThemeAppliedEventArgs : EventArgs
    {
        public DocumentThemeAppliedEventArgs(ApplicationTheme documentTheme, ApplicationTheme applicationTheme, DocumentThemeChangeTrigger themeChangeSource)
        {
            DocumentTheme = documentTheme;
            ApplicationTheme = applicationTheme;
            ThemeChangeSource = themeChangeSource;
        }

        public ApplicationTheme DocumentTheme { get; }

        /// <summary>The application's theme that the documents' theme goes with.</summary>
        public ApplicationTheme ApplicationTheme { get; }

        public DocumentThemeChangeTrigger ThemeChangeSource { get; }
    }
}
