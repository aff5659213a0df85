/*
 * Turns a finished scan into a document, taking one of two routes depending on whether a document
 * is already open. With one open, each scanned image is saved as a JPEG in the temporary storage
 * folder. The list of paths then goes to the runner, together with the manager's DPI, the
 * text-recognition flag and the languages. With none open, a new blank document is created in this
 * window and the images are imported into it as pages. Both routes close the progress dialog with
 * a completed result that carries the image count.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading.Tasks;
using MiraLor;
using MiraLor.InstanceRunner;
using MiraLor.Utils;
using MiraLor.Utils.ValueConverters;
using MiraLor.ViewModels;
using QuareFen.Framework.Wpf.DialogService;
using PDF.Controls;
using PDFCommon;
using PDFCommon.Utils;
using PDFEditorApp.Dialogs.Results;

namespace PDFEditorApp.WIAScanners
{
    public class CreateProgressViewModel : ScanningProgressViewModel
    {
        protected override void ExecuteAction(List<Image> images)
        {
            CreateFileFromScanner(images);
        }

        private async void CreateFileFromScanner(List<Image> images)
        {
            if (PDFApplication.WindowViewModel.HasDocument)
            {
                string tempDirectory = TempFilesStorage.GetOrCreateDirectory();
                string fileName = "Untitled";

                List<string> files = new List<string>();
                for (int i = 0; i < images.Count; i++)
                {
                    // The name is the base name alone for the first image and the base name plus
                    // the index after that, so three images give Untitled, Untitled1 and
                    // Untitled2. The files have no extension even though they hold JPEG data.
                    string filePath = System.IO.Path.Combine(tempDirectory, i == 0 ? fileName : $"{fileName}{i}");
                    SaveScannedImage(images[i], filePath);
                    files.Add(filePath);
                }
                Runner.CreateNewFileFromScanner(files, manager.HorizontalDpi, manager.VerticalDpi, shouldRecognizeText, languages);
            }
            else
            {
                await PDFApplication.MainWindow.CreateNew();
                await ImportScannedImages(PDFApplication.ActivePdfDocumentViewModel.Document, images, 0);
                (PDFApplication.MainWindow as PDFEditorWindow)?.FitDocumentView();
            }

            RaiseRequestClose(new ScanningProgressResult(ScanningResult.Completed, images.Count));
        }

        private void SaveScannedImage(Image image, string filePath)
        {
            image.Save(filePath, System.Drawing.Imaging.ImageFormat.Jpeg);
        }

        private async Task ImportScannedImages(PagedDocument document, List<Image> images, int currentPage)
        {
            RaiseCanExecuteCancel(false);
            PDFApplication.MainWindow.ShowFileMenu(false, "Open", false, null);
            ImageImporter importer = new ImageImporter();
            foreach (Image image in images)
            {
                // insertAt moves forward after each awaited import, so the images land on
                // consecutive positions in scan order.
                await Import(importer, image, insertAt, document, currentPage);
                insertAt++;
            }

            document.MarkState(true);
            RaiseCanExecuteCancel(true);
        }
    }
}
