/*
 * Imports scanned images as pages into the document that is active when the action runs, starting
 * from its current page. The cancel command is disabled for the whole import and enabled again
 * afterwards. The progress text switches to the localized ImportingData string while the import
 * runs. Each image is awaited in turn, and insertAt moves forward after each one so the pages keep
 * scan order. When all images are in, the dialog closes with a completed result and the image
 * count.
 */
using System.Collections.Generic;
using System.Drawing;
using MiraLor.Localization;
using MiraLor.ViewModels;
using PDF.Controls;
using PDFCommon;
using PDFCommon.Utils;
using PDFEditorApp.Dialogs.Results;
using OfficeSuite.Localization;

namespace PDFEditorApp.WIAScanners
{
    public class ImportProgressViewModel : ScanningProgressViewModel
    {
        protected override void ExecuteAction(List<Image> images)
        {
            PagedDocument document = PDFApplication.ActivePdfDocumentViewModel.Document;
            int currentPage = PDFApplication.ActivePdfDocumentViewModel.CurrentPage;
            ImportImages(images, document, currentPage);
        }

        private async void ImportImages(List<Image> images, PagedDocument document, int currentPage)
        {
            RaiseCanExecuteCancel(false);
            Text = LocalizersRegistry.Localize("ImportingData");
            ImageImporter importer = new ImageImporter();
            foreach (Image image in images)
            {
               await Import(importer, image, insertAt, document, currentPage);
               insertAt++;
            }

            RaiseCanExecuteCancel(true);
            RaiseRequestClose(new ScanningProgressResult(ScanningResult.Completed, images.Count));
        }
    }
}
