/*
 * Supplies the PDF application's own views and print view model to the shared MSFactoryCreater:
 * splash screen, document protection, print settings, print view model, print preview and settings
 * column. Each call builds a new instance.
 */
using PDFApp.ViewModels;
using PDFApp.Views;
using System.Windows;
using System.Windows.Controls;
using MiraLor;

namespace PDFApp
{
    public class PdfFactoryCreatorClass : MSFactoryCreater
    {
        public override SplashScreenWindowBase CreateSplashScreen()
        {
            return new SplashScreenWindow();
        }

        public override UserControl CreateFileMenuInfoDocumentProtection()
        {
            return new PdfFileMenuInfoDocumentProtection();
        }

        public override UIElement CreateFileMenuPrintSettingsView()
        {
            return new PdfFileMenuPrintSettings();
        }

        public override FileMenuPrintViewModel CreateFileMenuPrintViewModel()
        {
            return new PdfPrintViewModel();
        }

        public override UserControl CreateFileMenuPrintPreview()
        {
            return new PrintPreviewContainer();
        }

        public override UserControl CreateFileMenuSettingsColumn1View()
        {
            return new PdfFileMenuSettings();
        }
    }
}
