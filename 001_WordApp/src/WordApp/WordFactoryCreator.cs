using System.Windows;
using System.Windows.Controls;
using MiraLor;
using MiraLor.AppMode;

namespace WordApp
{
    /// <summary>
    /// The word processor's file-menu views: the print page's settings (WordFileMenuPrintSettings, with PrintWhatPanel),
    /// view model (WordFileMenuPrintViewModel) and preview (WordDocumentPrintPreview, the page view in print preview
    /// mode), the export to PDF page's settings, view model and preview in the same forms, and the settings page (104's
    /// FileMenuSettingView).
    /// </summary>
    public class WordFactoryCreator : MSFactoryCreater
    {
        public override UIElement CreateFileMenuPrintSettingsView() => new WordFileMenuPrintSettings();

        public override FileMenuPrintViewModel CreateFileMenuPrintViewModel(IApplicationModeViewModel applicationMode) => new WordFileMenuPrintViewModel(applicationMode);

        public override UserControl CreateFileMenuPrintPreview() => new WordDocumentPrintPreview(true);

        public override UIElement CreateFileMenuExportToPDFSettings() => new WordFileMenuExportToPDFSettings();

        public override FileMenuPrintViewModel CreateFileMenuExportToPDFSettingsViewModel(IApplicationModeViewModel applicationMode) => new WordFileMenuExportToPdfViewModel();

        public override UserControl CreateFileMenuExportToPDFPreview() => new WordDocumentPrintPreview(false);

        /// <summary>The settings page: 104's settings view on the page's settings view model (its item's SettingsViewModel).</summary>
        public override UserControl CreateFileMenuSettingsColumn1View()
        {
            var view = new MiraLor.Controls.FileMenuWindow.Settings.FileMenuSettingView();
            view.SetBinding(FrameworkElement.DataContextProperty, nameof(MiraLor.Controls.FileMenuWindow.Settings.ViewModels.FileMenuSettingsItem.SettingsViewModel));
            return view;
        }
    }
}
