/*
 * Overrides the base creator's file-menu hooks so document protection info, print settings, the
 * print view model and print preview use their PDF classes. Each call returns a new instance, and
 * the print view model receives the given application mode.
 */
using MiraLor;
using MiraLor.Utils;
using PDF.Controls;
using PDFCommon.Views;
using System.Windows;
using System.Windows.Controls;
using PDFCommon.ViewModels;

namespace PDFCommon
{
    public class PdfFactoryCreatorClass : MSFactoryCreater
    {
        public override UserControl CreateFileMenuInfoDocumentProtection()
        {
            return new PdfFileMenuInfoDocumentProtection();
        }

        public override UIElement CreateFileMenuPrintSettingsView()
        {
            return new PdfFileMenuPrintSettings();
        }

        public override FileMenuPrintViewModel CreateFileMenuPrintViewModel(MiraLor.AppMode.IApplicationModeViewModel applicationMode)
        {
            return new PdfPrintViewModel(applicationMode);
        }

        public override UserControl CreateFileMenuPrintPreview()
        {
            return new PrintPreviewContainer();
        }
    }
}
