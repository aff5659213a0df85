/*
 * Settings list entry whose title is the localized preferences format string filled in with the
 * given application name.
 */
using MiraLor.Controls.FileMenuWindow.Settings.ViewModels;
using OfficeSuite.Localization;

namespace PDFCommon.ViewModels.FileMenu.Settings
{
    public class PdfPreferencesViewModel : SelectableItemViewModel
    {
        public PdfPreferencesViewModel(string appName, string image) :
            base(string.Format(LocalizersRegistry.Localize("FileMenuSettings_CurrentApp_Preferences"), appName), image)
        {
        }
    }
}
