/*
 * Exports every page of the active PDF document to separate image files. Convert closes the
 * options dialog, asks for a target path (local or cloud) and starts ExtractPagesToImages. It then
 * shows a modal WorkingDialog whose DataContext is this instance, so StateDescription progress and
 * CancelCommand bind to it. A continuation on the UI context uploads the result when a cloud
 * target was chosen, closes the working dialog and reports the first file. cancellationTokenSource
 * is shared by the export loop, the cancel command, the post-dialog check and the upload, and is
 * created and disposed at several of those points.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using QuareFen.Framework.Wpf.DialogService;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Modules;
using MiraLor;
using MiraLor.Controls.FileMenuWindow.SaveAs.ViewModels;
using MiraLor.DialogServices.Parameters;
using MiraLor.Utils;
using OfficeSuite.BrivoVia.FileTransfer;
using PDF;
using PDF.Controls.Collections;
using PDFCommon;
using PDFEditorApp.Utils;
using PDFEditorApp.SaveAs.ViewModels;
using OfficeSuite.Localization;
using FileSaver = MiraLor.Utils.FileSaver;

namespace PDFEditorApp.ViewModels;

internal class ExportToImageDialogViewModel : DialogAware
{
    private CancellationTokenSource cancellationTokenSource;
    private WorkingDialog workingDialog;
    public ExportToImageQuality SelectedQuality { get; set; } = ExportToImageQuality.Low;
    public bool DoNotOverwriteFiles { get; set; } = true;
    /// <summary>
    /// Starts at 0 with a maximum of 1, so WaitAsync blocks until OnPagesCollectionChanged releases
    /// it.
    /// </summary>
    private readonly SemaphoreSlim semaphore = new(0, 1);
    private string stateDescription;
    private readonly IHttpFileTransfer fileTransfer;

    public ExportToImageDialogViewModel(IHttpFileTransfer fileTransfer, ILogger logger)
    {
        // The export runs fire-and-forget, and any exception it throws is passed to logger through
        // Forget.
        ConvertCommand = new MiraLor.Commands.PremiumFeatureCommand(new Prism.Commands.DelegateCommand(() => Convert().Forget(logger)), "Export To Image");
        this.fileTransfer = fileTransfer;
    }

    public ExportToImageFormat SelectedFormat { get; set; }

    public ICommand ConvertCommand { get; }

    private async Task Convert()
    {
        // The options dialog closes before the file picker opens, so the export itself runs
        // without that dialog.
        RaiseRequestClose(null);
        
        var selectedExtension = GetExtension();
        // The suggested name is the active document's name with the chosen extension; for example,
        // "report.pdf" with PNG becomes "report.png".
        var fileTitle = $"{System.IO.Path.GetFileNameWithoutExtension(PDFApplication.ActivePdfDocumentViewModel.CurrentFile.FileName)}.{selectedExtension}";
        var filter = GetFilter();

        var fileSaver = new FileSaver(PDFApplication.MainWindow, fileTransfer);
        if (fileSaver.TryGetFilePath(out var selectedFile, out var cloudFileParameters, new SaveAsDialogParameters(fileTitle, filter, null)))
        {
            workingDialog = new WorkingDialog { Title = string.Format(LocalizersRegistry.Localize("ConvertPdfDialogTitle"), "PDF"), DataContext = this };
            var documentExportTask = ExtractPagesToImages(selectedFile, selectedExtension);
            // The continuation runs on the synchronization context current at this point, so
            // closing and showing dialogs happens there. The upload is attempted only when a cloud
            // target was chosen and the export completed.
            _ = documentExportTask.ContinueWith(async task =>
            {
                var success = true;
                if (cloudFileParameters != null && task.Status == TaskStatus.RanToCompletion)
                {
                    // The export's finally has already disposed and cleared the source, so a fresh
                    // one is created for the upload.
                    cancellationTokenSource ??= new CancellationTokenSource();
                    success = await fileSaver.TryUploadToTelreZo(cloudFileParameters, cancellationTokenSource.Token);
                }
                
                workingDialog.Close();
                if (task.Status == TaskStatus.RanToCompletion & success)
                {
                    var dialogParameters = new Dialogs.Parameters.DocumentExportedDialogParameters(task.Result, cloudFileParameters != null, null);
                    new Dialogs.PdfEditorDialogService().ShowDocumentExportedDialog(dialogParameters);
                }
            }, TaskScheduler.FromCurrentSynchronizationContext());

            // ShowDialog blocks until the working dialog is closed, either by the continuation or
            // by CancelCommand.
            workingDialog.ShowDialog();

            // If the dialog closed before the export finished, the running export is cancelled.
            // Awaiting the task below then rethrows its failure or cancellation to the Forget
            // handler.
            if (!documentExportTask.IsCompleted && cancellationTokenSource is not null)
            {
                cancellationTokenSource.Cancel();
                cancellationTokenSource.Dispose();
                cancellationTokenSource = null;
            }

            await documentExportTask;
        }
    }

    /// <summary>
    /// A new command object is built on each read. It cancels any export or upload in progress and
    /// closes the working dialog.
    /// </summary>
    public ICommand CancelCommand => new Prism.Commands.DelegateCommand(() =>
    {
        cancellationTokenSource?.Cancel();
        workingDialog?.Close();
    });

    private async Task<string> ExtractPagesToImages(string selectedFile, string selectedExtension)
    {
        var selectedDirectory = System.IO.Path.GetDirectoryName(selectedFile);
        var withoutExtensionFileName = System.IO.Path.GetFileNameWithoutExtension(selectedFile);

        var firstFilePath = System.IO.Path.Combine(selectedDirectory, $"{withoutExtensionFileName}.{selectedExtension}");
        // The doubled braces leave a literal {0} for the page number, so page 3 becomes
        // "name_page_3.png", while page 1 uses the plain name.
        var fileNameTemplate = $"{withoutExtensionFileName}_page_{{0}}.{selectedExtension}";

        var stateDescriptionTemplate = LocalizersRegistry.Localize("ConvertToImageProgress");

        cancellationTokenSource = new CancellationTokenSource();
        var cancellationToken = cancellationTokenSource.Token;
        var createdFiles = new Queue<string>();
        PagesCollection pages = PDFApplication.ActivePdfDocumentViewModel.Document.Pages;
        try
        {
            // Progress is shown as a 1-based page number out of the total, for example 1 of 12.
            for (var i = 0; i < pages.Count; ++i)
            {
                StateDescription = string.Format(stateDescriptionTemplate, i + 1, pages.Count);

                PDF.Page currentPage = pages[i];
                // A page that has not loaded yet reads as null. The loop waits for any change to
                // the collection and then reads the slot again, and cancellation ends the wait by
                // throwing.
                while (currentPage == null)
                {
                    pages.CollectionChanged += OnPagesCollectionChanged;
                    try
                    {
                        await semaphore.WaitAsync(cancellationToken);
                    }
                    finally
                    {
                        pages.CollectionChanged -= OnPagesCollectionChanged;
                    }

                    currentPage = pages[i];
                }

                var dpi = GetDpi();
                // Page size is in points, 72 per inch. A 612-point-wide page at a quality value of
                // 150 becomes 612 / 72 * 150 = 1275 pixels.
                var pageWidth = currentPage.ContentWidth / 72 * dpi;
                var pageHeight = currentPage.ContentHeight / 72 * dpi;

                const int pixelsLimit = int.MaxValue;
                // At 4 bytes per pixel, the byte count must fit in an int. Both sides are scaled
                // by the same ratio and rounded down, which shrinks the byte count by ratio squared
                // and leaves it at or below the limit.
                if (pageHeight * pageWidth * 4 > pixelsLimit)
                {
                    // For a page 30000 pixels square, the byte count is 3.6e9. The ratio is about
                    // 0.7723, each side becomes 23170, and 23170 * 23170 * 4 = 2147395600 bytes,
                    // which stays under int.MaxValue.
                    var ratio = Math.Sqrt(pixelsLimit / (pageHeight * pageWidth * 4));
                    pageWidth = Math.Floor(pageWidth * ratio);
                    pageHeight = Math.Floor(pageHeight * ratio);
                }

                var transform = currentPage.MakeTransformMappingContentToRect(0, 0, pageWidth, pageHeight);
                var bitmap = new PDF.Bitmap((int)Math.Ceiling(pageWidth), (int)Math.Ceiling(pageHeight));
                const LoadContentFlags flags = LoadContentFlags.Annotations |
                                               LoadContentFlags.Chop |
                                               LoadContentFlags.InheritClip;
                await currentPage.LoadBitmapAsync(transform, bitmap, flags, cancellationToken);
                const BitmapPalette palette = null;
                // The locked pixel buffer is read as 32-bit BGRA, with each row taking width * 4
                // bytes.
                var bitmapSource = BitmapSource.Create(bitmap.Width, bitmap.Height, dpi, dpi,
                    System.Windows.Media.PixelFormats.Bgra32, palette, bitmap.LockPixels(), bitmap.Width * bitmap.Height * 4, bitmap.Width * 4);

                var filePath = i == 0 ? firstFilePath : System.IO.Path.Combine(selectedDirectory, string.Format(fileNameTemplate, i + 1));
                if (DoNotOverwriteFiles)
                {
                    // Each collision appends " (1)" again before the extension, so "a.png" becomes
                    // "a (1).png", then "a (1) (1).png".
                    while (System.IO.File.Exists(filePath))
                    {
                        filePath = System.IO.Path.ChangeExtension(filePath, null) + " (1)." + selectedExtension;
                    }
                }

                bitmapSource.SaveAsPicture(filePath);
                createdFiles.Enqueue(filePath);
                if (i == 0)
                {
                    // The returned path follows any renaming, so the exported dialog points to the
                    // file that was actually written.
                    firstFilePath = filePath;
                }
            }

            return firstFilePath;
        }
        catch
        {
            // On any failure, including cancellation, the files already written are deleted in the
            // order they were created. Delete errors are ignored so the remaining files are still
            // tried, and the original exception is then rethrown.
            while (createdFiles.Any())
            {
                try
                {
                    System.IO.File.Delete(createdFiles.Dequeue());
                }
                catch {}
            }
            throw;
        }
        finally
        {
            if (cancellationTokenSource is not null)
            {
                cancellationTokenSource.Dispose();
                cancellationTokenSource = null;
            }
        }
    }

    private void OnPagesCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
        semaphore.Release();
    }

    private ISaveExtensionKey GetFilter()
    {
        switch (SelectedFormat)
        {
            case ExportToImageFormat.JPEG:
                return new JPEGSaveExtensionKey();
            case ExportToImageFormat.PNG:
                return new PNGSaveExtensionKey();
            default:
                return null;
        }
    }

    private double GetDpi()
    {
        // The numeric value of the quality enum member is used directly as the DPI.
        return (int)SelectedQuality;
    }

    private string GetExtension()
    {
        // The format's member name, lowercased, serves as the file extension, so PNG becomes
        // "png".
        return SelectedFormat.ToString().ToLower();
    }

    public string StateDescription
    {
        get => stateDescription;
        private set => SetProperty(ref stateDescription, value);
    }
}
