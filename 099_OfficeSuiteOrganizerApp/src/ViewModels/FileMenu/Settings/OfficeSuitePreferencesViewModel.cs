/*
 * Defines the general preferences entry in the file-menu settings list. It passes a shared
 * localized title, the description of the Settings image value and a fixed string to the
 * selectable item base class.
 */
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;
using MiraLor.Controls.FileMenuWindow.Settings.ViewModels;
using OfficeSuite.Framework;

namespace OfficeSuite.Organizer.App.ViewModels.FileMenu.Settings
{
    public class OfficeSuitePreferencesViewModel : SelectableItemViewModel
    {
        public OfficeSuitePreferencesViewModel(ILocalizationService localizationService)
            : base(
                QuareFen.Localization.Resources.SharedStrings.FileMenuSettings_GeneralPreferences,
                SettingsImage.Settings.GetDescription(),
                "GeneralPreferencesItem") {}

        /// <summary>
        /// Shows this section's page (the settings page that lists it sets it).
        /// </summary>
        public System.Windows.Input.ICommand ActionCommand { get; set; }
    }
}
