/*
 * Supplies the general preferences entry on the File menu settings page. It passes a localized
 * title and the SettingsImage.Settings description to the selectable-item base.
 */
using MiraLor.Controls.FileMenuWindow.Settings.ViewModels;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;
using OfficeSuite.Mail.Common.Interfaces.Services;
using OfficeSuite.Organizer.Wpf.Windows.Services;
using MiraLor;
using MiraLor.Utils;
using MiraLor.BrivoVia;
using System.Windows;
using MiraLor.Localization.Controls;
using MiraLor.Resources;
using Prism.Commands;
using MiraLor.Controls;
using MiraLor.Utils.Analytics;
using MiraLor.Commands;
using OfficeSuite.Organizer.App.Windows;
using Telerik.Windows.Controls;

namespace OfficeSuite.Organizer.App.ViewModels.FileMenu.Settings
{
    public class OfficeSuitePreferencesViewModel : SelectableItemViewModel
    {
        /// <summary>
        /// Only a constructor is defined, and the localization service is used here once and not
        /// kept.
        /// </summary>
        public OfficeSuitePreferencesViewModel(ILocalizationService localizationService) : base(localizationService.Localize("FileMenuSettings_GeneralPreferences"), SettingsImage.Settings.GetDescription())
        {
        }
    }
}
