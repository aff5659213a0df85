using System;
using System.Linq;
using System.Windows;
using Microsoft.Win32;
using QuareFen.Wpf.Utils;

namespace QuareFen.Wpf.Themes
{
    /// <summary>
    /// Applies the application's and the documents' themes: it keeps the user's choice in the themes settings,
    /// has the application's resources reload the theme's dictionaries and raises ApplicationThemeApplied and
    /// DocumentThemeApplied, on which ThemesManager tells the elements' IThemeChangeHandlers.
    /// </summary>
    public static class ApplicationThemeManager
    {
        private const string PersonalizeKey = @"Software\Microsoft\Windows\CurrentVersion\Themes\Personalize";

        private static IThemesSettings settings;
        private static IApplicationResources applicationResources;
        private static IWaitCursor waitCursor;
        private static UserPreferenceThemeMode userPreference = UserPreferenceThemeMode.Default;

        public static event EventHandler<ApplicationThemeAppliedEventArgs> ApplicationThemeApplied;

        public static event EventHandler<DocumentThemeAppliedEventArgs> DocumentThemeApplied;

        public static ApplicationTheme ApplicationTheme { get; private set; } = ApplicationTheme.Light;

        public static ApplicationTheme DocumentTheme { get; private set; } = ApplicationTheme.Light;

        /// <summary>
        /// Applies the themes kept in <paramref name="themesSettings"/>; without multiple themes the application stays light.
        /// </summary>
        public static void Initialize(IThemesSettings themesSettings, IApplicationResources resources, bool isFirstAppLaunch, IWaitCursor cursor)
        {
            settings = themesSettings;
            applicationResources = resources;
            waitCursor = cursor;

            UserPreferenceThemeMode preference = settings.MultipleThemesSupportEnabled ? settings.UserPreferenceTheme : UserPreferenceThemeMode.Light;
            userPreference = preference;
            ApplyApplicationTheme(Resolve(preference), force: true, ThemeChangeTrigger.Startup);
        }

        public static void ChangeUserPreferenceThemeMode(UserPreferenceThemeMode newTheme)
        {
            if (settings != null)
            {
                settings.UserPreferenceTheme = newTheme;
            }

            userPreference = newTheme;
            ApplyApplicationTheme(Resolve(newTheme), force: false, ThemeChangeTrigger.ApplicationSettings);
        }

        public static void ChangeApplicationTheme(ApplicationTheme newTheme)
        {
            ApplyApplicationTheme(newTheme, force: false, ThemeChangeTrigger.ThemeChange);
        }

        /// <summary>
        /// Keeps the documents' theme; it is shown while the application is dark, light documents go with a light application.
        /// </summary>
        public static void ChangeDocumentTheme(ApplicationTheme newTheme)
        {
            if (settings != null)
            {
                settings.DocumentTheme = newTheme;
            }

            ApplyDocumentTheme(DocumentThemeFor(ApplicationTheme), force: false, DocumentThemeChangeTrigger.Document_Theme_Change);
        }

        /// <summary>
        /// Replaces the element's own dictionaries of <paramref name="sources"/> by those of the applied theme.
        /// </summary>
        public static void ReloadScopedThemeResources(FrameworkElement frameworkElement, ThemedResourceDictionarySources sources)
        {
            var merged = frameworkElement.Resources.MergedDictionaries;
            foreach (ResourceDictionary old in merged.Where(dictionary => dictionary.Source != null && sources.Contains(dictionary.Source)).ToList())
            {
                merged.Remove(old);
            }

            foreach (Uri source in sources.GetSources(ApplicationTheme))
            {
                merged.Add(new ResourceDictionary { Source = source });
            }
        }

        private static void ApplyApplicationTheme(ApplicationTheme newTheme, bool force, ThemeChangeTrigger trigger)
        {
            if (newTheme != ApplicationTheme || force)
            {
                using (waitCursor?.Begin())
                {
                    applicationResources?.ReloadThemeResources(newTheme);
                    ApplicationTheme = newTheme;
                }

                ApplicationThemeApplied?.Invoke(null, new ApplicationThemeAppliedEventArgs(newTheme, userPreference, trigger));
            }

            ApplyDocumentTheme(DocumentThemeFor(newTheme), force,
                trigger == ThemeChangeTrigger.Startup ? DocumentThemeChangeTrigger.App_Start : DocumentThemeChangeTrigger.Application_Theme_Change);
        }

        private static void ApplyDocumentTheme(ApplicationTheme newTheme, bool force, DocumentThemeChangeTrigger trigger)
        {
            if (newTheme == DocumentTheme && !force)
            {
                return;
            }

            applicationResources?.ReloadDocumentThemeResources(newTheme);
            DocumentTheme = newTheme;
            DocumentThemeApplied?.Invoke(null, new DocumentThemeAppliedEventArgs(newTheme, ApplicationTheme, trigger));
        }

        private static ApplicationTheme DocumentThemeFor(ApplicationTheme applicationTheme)
        {
            ApplicationTheme chosen = settings?.DocumentTheme ?? ApplicationTheme.Unspecified;
            return applicationTheme == ApplicationTheme.Dark && chosen != ApplicationTheme.Unspecified ? chosen : applicationTheme;
        }

        private static ApplicationTheme Resolve(UserPreferenceThemeMode preference)
        {
            switch (preference)
            {
                case UserPreferenceThemeMode.Dark:
                    return ApplicationTheme.Dark;
                case UserPreferenceThemeMode.System:
                    return IsSystemAppModeDark() ? ApplicationTheme.Dark : ApplicationTheme.Light;
                default:
                    return ApplicationTheme.Light;
            }
        }

        private static bool IsSystemAppModeDark()
        {
            using RegistryKey key = Registry.CurrentUser.OpenSubKey(PersonalizeKey);
            return key?.GetValue("AppsUseLightTheme") is int useLightTheme && useLightTheme == 0;
        }
    }
}
