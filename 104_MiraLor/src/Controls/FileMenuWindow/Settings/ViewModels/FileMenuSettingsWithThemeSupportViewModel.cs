/*
 * Adds an application theme selector to FileMenuSettingsViewModel and passes every other
 * dependency unchanged to the base constructor. The selector is only stored and exposed read-only
 * through ThemeSelector; nothing else in this class uses it.
 */
using MiraLor.AppMode;
using MiraLor.Controls.FileMenuWindow.Settings.ViewModels;
using MiraLor.ViewModels;
using MiraLor.Utils.Analytics;
using QuareFen.BrivoVia;
using OfficeSuite.Settings;

namespace MiraLor.Controls.FileMenuWindow.Settings.ViewModels;

public class FileMenuSettingsWithThemeSupportViewModel : FileMenuSettingsViewModel
{
    public FileMenuSettingsWithThemeSupportViewModel(bool enableReceiveNotificationsOption, IApplicationModeViewModel applicationMode, IBrivoViaService brivoViaService, IApplicationThemeSelector themeSelector,
        ISharedSettingsRepository sharedSettingsRepository, IApplicationSettingsRepository appSettingsRepository, INavigationAnalyticsTracker navigationAnalyticsTracker)
        : base(enableReceiveNotificationsOption, applicationMode, brivoViaService, sharedSettingsRepository, appSettingsRepository, navigationAnalyticsTracker)
    {
        ThemeSelector = themeSelector;
    }

    public IApplicationThemeSelector ThemeSelector { get; }
}
