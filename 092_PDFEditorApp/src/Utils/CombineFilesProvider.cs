/*
 * Runs the combine-files flow: it can include the open document, shows the combine dialog and
 * opens the combined result. If the current document has never been saved, a copy is first written
 * to its temp directory under its title so the dialog gets a file path. That copy is deleted once
 * the dialog reports back. A successful result opens through the instance runner as a temporary
 * file when a document is already open, or otherwise in the main window, which is told to delete
 * the file on close.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using MiraLor;
using PDFCommon;
using PDFEditorApp.Controls.PdfViewer;
using PDFEditorApp.Dialogs;
using PDFEditorApp.Dialogs.Parameters;
using PDFEditorApp.ViewModels;

namespace PDFEditorApp.Utils
{
    public class CombineFilesProvider
    {
        public async Task Provide(bool addCurrentFile)
        {
            // The current file is offered only when a document is actually open, whatever the
            // caller asked for.
            addCurrentFile = addCurrentFile && PDFApplication.WindowViewModel.HasDocument;
            
            (var openedFilePath, string fileTitle) = await SaveCopyIfNeeded(addCurrentFile);

            var dialogService = new PdfEditorDialogService();
            dialogService.ShowCombineFilesDialog(new CombineFilesParameters(openedFilePath, fileTitle, addCurrentFile),
                result =>
                {
                    var combineFilesResult = result as Dialogs.Results.CombineFilesResult;
                    if (combineFilesResult is { IsSuccesful: true })
                    {
                        PDFApplication.MainWindow.ShowFileMenu(false, "Open", false, null);
                        // Errors while opening the combined file go to PDFApplication.HandleError
                        // instead of escaping the callback.
                        try
                        {
                            if (PDFApplication.WindowViewModel.HasDocument)
                            {
                                MiraLor.InstanceRunner.Runner.OpenTemporaryFile(combineFilesResult.SourceFilePath, null);
                            }
                            else
                            {
                                PDFApplication.MainWindow.DeleteFileOnClose();
                                PDFApplication.MainWindow.OpenTemplateFile(combineFilesResult.SourceFilePath);
                            }
                        }
                        catch (Exception e)
                        {
                            PDFApplication.HandleError(e, true);
                        }
                    }

                    // Runs whether or not combining succeeded.
                    DeleteCopyIfNeeded(openedFilePath);
                });
        }

        private void DeleteCopyIfNeeded(string openedFilePath)
        {
            // Deletes only when the current document is new, in which case the path is the temp
            // copy. A null path fails File.Exists and is skipped.
            bool? isNew = PDFApplication.WindowViewModel?.Document?.IsNew;
            if (isNew == true && File.Exists(openedFilePath))
            {
                try
                {
                    File.Delete(openedFilePath);
                }
                catch (Exception e)
                {
                    PDFApplication.HandleError(e, true);
                }
            }
        }

        private async Task<(string openedFilePath, string fileTitle)> SaveCopyIfNeeded(bool addCurrentFile)
        {
            string openedFilePath = null;
            string fileTitle = null;

            if (addCurrentFile)
            {
                fileTitle = PDFApplication.WindowViewModel.Document.Title;
                openedFilePath = PDFApplication.WindowViewModel.Document.IsNew
                    ? await SaveCopy(fileTitle)
                    : PDFApplication.WindowViewModel.Document.LocalFilePath;
            }

            return (openedFilePath, fileTitle);
        }

        /// <summary>
        /// The copy is named by the document title inside the document's temp directory and is
        /// written without cancellation.
        /// </summary>
        private async Task<string> SaveCopy(string fileTitle)
        {
            string tempPath = Path.Combine(PDFApplication.WindowViewModel.Document.TempDir, fileTitle);
            await ((PdfDocumentViewModel)PDFApplication.WindowViewModel.Document).Document.SaveCopyAsync(tempPath, CancellationToken.None);

            return tempPath;
        }
    }
}
