using System.Windows;
using System.Windows.Controls;
using MiraLor;
using MiraLor.AppMode;

namespace WordApp
{
    /// <summary>
    /// The word processor's file-menu views: the print page's settings (WordFileMenuPrintSettings, with PrintWhatPanel),
    /// view model (WordFileMenuPrintViewModel) and preview (WordDocumentPrintPreview, the page view in print preview
    /// mode), and the export to PDF page's settings, view model and preview in the same forms.
    /// </summary>
    public class WordFactoryCreator : MSFactoryCreater
    {
        public override UIElement CreateFileMenuPrintSettingsView() => new WordFileMenuPrintSettings();

        public override FileMenuPrintViewModel CreateFileMenuPrintViewModel(IApplicationModeViewModel applicationMode) => new WordFileMenuPrintViewModel(applicationMode);

        public override UserControl CreateFileMenuPrintPreview() => new WordDocumentPrintPreview(true);

        public override UIElement CreateFileMenuExportToPDFSettings() => new WordFileMenuExportToPDFSettings();

        public override FileMenuPrintViewModel CreateFileMenuExportToPDFSettingsViewModel(IApplicationModeViewModel applicationMode) => new WordFileMenuExportToPdfViewModel();

        public override UserControl CreateFileMenuExportToPDFPreview() => new WordDocumentPrintPreview(false);
    }
}
