/*
 * Settings list for the PDF app: it takes the base options and appends one PDF preferences entry,
 * labelled with the localized short application name and using "PDFPreferences" as its image key.
 */
using System.Collections.ObjectModel;

using OfficeSuite.Localization;

using MiraLor.Controls.FileMenuWindow.Settings.ViewModels;

namespace PDFCommon.ViewModels.FileMenu.Settings
{
    public class PdfFileMenuSettingsViewModel : FileMenuSettingsViewModel
    {
        public PdfFileMenuSettingsViewModel(bool enableUpdateOptions, bool enableReceiveNotificationsOption)
            : base(enableUpdateOptions, enableReceiveNotificationsOption)
        {
        }

        protected override ObservableCollection<SettingsViewModelBase> GenerateOptions()
        {
            var settings = base.GenerateOptions();

            settings.Add(new PdfPreferencesViewModel(LocalizersRegistry.Localize("PDFOfficeSuiteShortApplicationName"), "PDFPreferences"));

            return settings;
        }
    }
}
