/*
 * Extends the file menu's settings with a PDF preferences entry, appended after the base options
 * and titled with the app's localized short name.
 */
using MiraLor.Controls.FileMenuWindow.Settings.ViewModels;
using OfficeSuite.Localization;
using System.Collections.ObjectModel;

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
            // The base options keep their order, and the PDF entry always goes last.
            var settings = base.GenerateOptions();

            settings.Add(new PdfPreferencesViewModel(
                LocalizersRegistry.Localize("PDFOfficeSuiteShortApplicationName"), "PDFPreferences"));

            return settings;
        }
    }

    public class PdfPreferencesViewModel : SelectableItemViewModel
    {
        /// <summary>
        /// The localized template receives the app name as its {0} argument, and "PDFPreferences"
        /// is passed as the image.
        /// </summary>
        public PdfPreferencesViewModel(string appName, string image) : base(
            string.Format(LocalizersRegistry.Localize("FileMenuSettings_CurrentApp_Preferences"), appName), image)
        {
        }
    }
}
