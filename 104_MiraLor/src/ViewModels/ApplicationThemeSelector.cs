/*
 * Lets the user pick an application theme mode and a document theme, and keeps both picks in step
 * with the theme settings and the themes manager. Setting SelectedTheme or SelectedDocumentTheme,
 * directly or through the two commands, passes the new value to the themes manager. Events from
 * the settings and the manager write straight into the backing fields and raise change
 * notifications, so those updates are not passed back to the manager. The constructor subscribes
 * to four events, builds the commands, fills the theme lists and then reads the initial
 * selections; Dispose detaches the handlers.
 */
using QuareFen.Wpf.Themes;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Prism.Commands;
using QuareFen.Wpf.Controls.Themes;

namespace MiraLor.ViewModels
{
    public class ApplicationThemeSelector : BindableBase, IApplicationThemeSelector, IDisposable
    {
        private readonly IThemesManager themesManager;
        private readonly IThemesSettings themesSettings;
        private readonly IThemesSupport themesSupport;
        private UserPreferenceThemeMode selectedTheme;
        private IEnumerable<UserPreferenceThemeMode> themes;
        private IEnumerable<ApplicationTheme> documentThemes;
        private ApplicationTheme selectedDocumentTheme;
        private DelegateCommand<object> selectThemeCommand;
        private DelegateCommand<object> selectDocumentThemeCommand;

        private bool disposed;

        public ApplicationThemeSelector(IThemesManager themesManager, IThemesSettings themesSettings, IThemesSupport themesSupport)
        {
            this.themesManager = themesManager;
            this.themesSettings = themesSettings;
            this.themesSupport = themesSupport;
            // These subscriptions let the settings and the manager keep a reference to this
            // instance until Dispose removes them.
            this.themesSettings.ApplicationThemeChanged += this.ThemeSettings_ApplicationThemeChanged;
            this.themesSettings.DocumentThemeChanged += this.ThemesSettings_DocumentThemeChanged;
            this.themesManager.ApplicationThemeApplied += this.ThemesManager_ApplicationThemeApplied;
            this.themesManager.DocumentThemeApplied += this.ThemesManager_DocumentThemeApplied;

            this.InitCommands();
            // InitializeThemes has to run before InitializeSelectedThemes, because that method
            // searches Themes and DocumentThemes, which stay null until this call.
            this.InitializeThemes();
            this.InitializeSelectedThemes();
        }

        /// <summary>
        /// The &amp;&amp; binds tighter than ||, so System counts only while the manager reports a
        /// Dark application theme. Example: Dark gives true and Light gives false, as long as
        /// multiple document themes are enabled.
        /// </summary>
        public bool IsDocumentThemeAvailable => 
            themesSupport.MultipleDocumentThemesSupportEnabled &&
            (this.SelectedTheme == UserPreferenceThemeMode.Dark ||
            this.SelectedTheme == UserPreferenceThemeMode.System &&
            themesManager.ApplicationTheme == ApplicationTheme.Dark);


        public UserPreferenceThemeMode SelectedTheme
        {
            get => this.selectedTheme;
            set
            {
                // SetProperty returns false when the value is unchanged, so picking the current
                // mode again does not reach the manager.
                if (this.SetProperty(ref this.selectedTheme, value))
                {
                    // Availability depends on SelectedTheme, so it is raised by hand after the
                    // manager has switched modes.
                    this.themesManager.ChangeUserPreferenceThemeMode(value);
                    this.RaisePropertyChanged(nameof(IsDocumentThemeAvailable));

                    // The manager's current document theme is written to the field instead of
                    // through the setter, so ChangeDocumentTheme is not called again; the UI is
                    // notified by the next line.
                    this.selectedDocumentTheme = this.themesManager.DocumentTheme;
                    this.RaisePropertyChanged(nameof(SelectedDocumentTheme));
                }
            }
        }

        public ApplicationTheme SelectedDocumentTheme
        {
            get => this.selectedDocumentTheme;
            set
            {
                // The manager is told only when the value actually changes.
                if (this.SetProperty(ref this.selectedDocumentTheme, value))
                {
                    this.themesManager.ChangeDocumentTheme(this.selectedDocumentTheme);
                }
            }
        }

        /// <summary>
        /// Both lists are lazy LINQ queries over the enum values and are evaluated again on each
        /// enumeration.
        /// </summary>
        public IEnumerable<UserPreferenceThemeMode> Themes => this.themes;

        public IEnumerable<ApplicationTheme> DocumentThemes => this.documentThemes;

        public ICommand SelectThemeCommand => this.selectThemeCommand;

        public ICommand SelectDocumentThemeCommand => this.selectDocumentThemeCommand;

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // A second Dispose call does nothing; the handlers are removed only when disposing is
            // true.
            if (this.disposed)
            {
                return;
            }

            if (disposing)
            {
                this.themesSettings.ApplicationThemeChanged -= this.ThemeSettings_ApplicationThemeChanged;
                this.themesSettings.DocumentThemeChanged -= this.ThemesSettings_DocumentThemeChanged;
                this.themesManager.ApplicationThemeApplied -= this.ThemesManager_ApplicationThemeApplied;
                this.themesManager.DocumentThemeApplied -= this.ThemesManager_DocumentThemeApplied;
            }

            this.disposed = true;
        }

        private void InitializeThemes()
        {
            // Default is left out, so the user never sees it as a choice.
            this.themes = Enum.GetValues(typeof(UserPreferenceThemeMode)).Cast<UserPreferenceThemeMode>().Where(theme => theme != UserPreferenceThemeMode.Default);
            // Distinct removes the repeated values that Enum.GetValues returns when two enum names
            // share one number. Unspecified is left out as a choice.
            this.documentThemes = Enum.GetValues(typeof(ApplicationTheme)).Cast<ApplicationTheme>().Distinct().Where(theme => theme != ApplicationTheme.Unspecified);
        }

        private void InitializeSelectedThemes()
        {
            UserPreferenceThemeMode applicationTheme = themesSettings.UserPreferenceTheme;
            // A stored Default is shown as Light. Any other value is looked up in Themes, and
            // FirstOrDefault yields default(UserPreferenceThemeMode) if it is not listed.
            this.selectedTheme = applicationTheme == UserPreferenceThemeMode.Default ?
                this.Themes.First(e => e == UserPreferenceThemeMode.Light) :
                this.Themes.FirstOrDefault(e => e == applicationTheme);

            ApplicationTheme documentApplicationTheme = themesSettings.DocumentTheme;
            // When no document theme is stored, the manager's current document theme is shown.
            this.selectedDocumentTheme = documentApplicationTheme == ApplicationTheme.Unspecified? 
                themesManager.DocumentTheme : 
                this.DocumentThemes.FirstOrDefault(e => e == documentApplicationTheme);
        }

        private void ThemeSettings_ApplicationThemeChanged(object sender, EventArgs e)
        {
            // A settings change is copied into the field, not through the setter, so
            // ChangeUserPreferenceThemeMode is not called back with the value that just arrived.
            if (this.SelectedTheme != this.themesSettings.UserPreferenceTheme)
            {
                this.selectedTheme = this.themesSettings.UserPreferenceTheme;
                this.RaisePropertyChanged(nameof(this.SelectedTheme));
                this.RaisePropertyChanged(nameof(IsDocumentThemeAvailable));
            }
        }

        private void ThemesSettings_DocumentThemeChanged(object sender, EventArgs e)
        {
            if (this.SelectedDocumentTheme != this.themesSettings.DocumentTheme)
            {
                this.selectedDocumentTheme = this.themesSettings.DocumentTheme;
                this.RaisePropertyChanged(nameof(this.SelectedDocumentTheme));
            }
        }

        private void InitCommands()
        {
            this.selectThemeCommand = new DelegateCommand<object>(parameter => 
            {
                // Parameters of any other type are ignored without error, and neither command has
                // a can-execute check.
                if (parameter is UserPreferenceThemeMode userPreferenceTheme)
                {
                    this.SelectedTheme = userPreferenceTheme;
                }
            });

            this.selectDocumentThemeCommand = new DelegateCommand<object>(parameter =>
            {
                if (parameter is ApplicationTheme theme)
                {
                    this.SelectedDocumentTheme = theme;
                }
            });
        }

        /// <summary>
        /// When the System mode is selected, the applied application theme decides availability, so
        /// availability is raised again after each applied theme.
        /// </summary>
        private void ThemesManager_ApplicationThemeApplied(object sender, ApplicationThemeAppliedEventArgs e)
        {
            this.RaisePropertyChanged(nameof(this.IsDocumentThemeAvailable));
        }

        private void ThemesManager_DocumentThemeApplied(object sender, DocumentThemeAppliedEventArgs e)
        {
            // The field is changed directly so that a document theme applied by the manager is
            // shown without ChangeDocumentTheme being called again.
            if (this.SelectedDocumentTheme != this.themesManager.DocumentTheme)
            {
                this.selectedDocumentTheme = this.themesManager.DocumentTheme;
                this.RaisePropertyChanged(nameof(this.SelectedDocumentTheme));
            }
        }
    }
}
