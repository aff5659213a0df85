/*
 * Extends the inherited file-menu settings with a Sheets preferences page. Option generation
 * appends that page after the inherited options and keeps a reference to it. Each later activation
 * uses the reference to re-read the page's ignored-error and date-system state from the
 * spreadsheet engine.
 */
namespace Spreadsheet.ViewModels.FileMenu.Settings
{
    using System.Collections.ObjectModel;
    using MiraLor.AppMode;
    using MiraLor.Controls.FileMenuWindow.Settings.ViewModels;
    using MiraLor.Utils.Analytics;
    using MiraLor.ViewModels;
    using QuareFen.BrivoVia;
    using OfficeSuite.Settings;

    public class SheetsFileMenuSettingsViewModel : FileMenuSettingsWithThemeSupportViewModel
    {
        /// <summary>
        /// Null until GenerateOptions runs, which is why OnActivate uses null-conditional calls.
        /// </summary>
        private SheetsPreferencesViewModel _sheetsPreferences;

        public SheetsFileMenuSettingsViewModel(
            bool enableReceiveNotificationsOption,
            IApplicationModeViewModel applicationMode,
            IBrivoViaService brivoViaService,
            IApplicationThemeSelector themeSelector,
            ISharedSettingsRepository sharedSettingsRepository,
            IApplicationSettingsRepository appSettingsRepository,
            INavigationAnalyticsTracker navigationAnalyticsTracker)
            : base(
                enableReceiveNotificationsOption,
                applicationMode,
                brivoViaService,
                themeSelector,
                sharedSettingsRepository,
                appSettingsRepository,
                navigationAnalyticsTracker)
        {
        }

        protected override ObservableCollection<SettingsViewModelBase> GenerateOptions()
        {
            ObservableCollection<SettingsViewModelBase> options = base.GenerateOptions();

            // Each call to GenerateOptions creates a fresh page and replaces this reference, so
            // activation refreshes only the most recently generated page.
            _sheetsPreferences = new SheetsPreferencesViewModel();

            options.Add(_sheetsPreferences);

            return options;
        }

        public override void OnActivate()
        {
            base.OnActivate();

            // Both values live in the engine rather than in settings, so they are re-read on every
            // activation instead of being cached across visits.
            _sheetsPreferences?.RefreshIgnoredErrors();
            _sheetsPreferences?.RefreshDateSystem();
        }
    }
}
